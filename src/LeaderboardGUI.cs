/*
 * Shows a sliding window of leaderboard ranks in a scroll list. Only ranks firstDisplayed through
 * lastDisplayed exist as rows, and the window grows or shrinks each frame as the user scrolls near
 * either end. RefreshLeaderboard rebuilds the window from scratch, either centred on the player's
 * rank or kept at its previous start. It runs at start, on game over or exit, on leaderboard
 * events, and from the two public view methods. Update corrects the scroll position whenever rows
 * are added or removed at the top, so the visible rows stay put, and once scrolling has been idle
 * for downloadDelay seconds it queues downloads for visible entries that lack details. Start
 * subscribes to static events and OnDestroy removes those same subscriptions.
 */
using UnityEngine;


/// <summary>
/// A GUI that allows viewing and navigating the in-game leaderboards.
/// </summary>
public class LeaderboardGUI : MonoBehaviour
{
    #region references to sub-GUIs

    public GameObject leaderboardItem;

    #endregion

    #region internal members

    UIScrollList list;
    Transform loading;

    /// <summary>
    /// Inclusive leaderboard indices of the first and last rows in the list; both are -1 until a
    /// refresh finds data.
    /// </summary>
    int firstDisplayed = -1;
    int lastDisplayed = -1;
    /// <summary>
    /// The player's rank as of the last OnScoresChanged call, used to notice when that rank has
    /// moved.
    /// </summary>
    int myCachedIndex = -1;

    /// <summary>
    /// Scroll position from the previous Update, compared each frame to detect idle scrolling.
    /// </summary>
    float lastListScrollPosition = -1f;
    float downloadDelayTimer = 0f;

    #endregion

    #region properties

    public int pageSize = 20;
    public float downloadDelay = 0.5f;

    #endregion


    #region Standard Monobehaviour methods

    void Awake()
    {
        list = GetComponentInChildren<UIScrollList>();
        loading = transform.Find("Loading");
    }

    void Start()
    {
        RefreshLeaderboard();

        Leaderboard.OnScoresChanged += OnScoresChanged;
        Leaderboard.OnMyScoreChanged += RefreshLeaderboard;

        GameController.OnGameOver += OnGameOver;
        GameController.OnGameExited += OnGameOver;
    }

    void OnDestroy()
    {
        Leaderboard.OnScoresChanged -= OnScoresChanged;
        Leaderboard.OnMyScoreChanged -= RefreshLeaderboard;

        GameController.OnGameOver -= OnGameOver;
        GameController.OnGameExited -= OnGameOver;
    }

    public void OnGameOver()
    {
        RefreshLeaderboard(true);
    }

	void Update()
    {
        Leaderboard l = LeaderboardsController.instance.Leaderboard;
        list.positionItemsImmediately = true;

        // create more items on top, if possible
        while(list.ScrollPosition < 0.1f && firstDisplayed > 0)
        {
            // Rows are prepended one at a time while the view is in the top 10% and earlier ranks
            // remain; a null score still uses up its index.
            firstDisplayed--;
            Score s = l.ScoreAt(firstDisplayed);
            if(s != null)
            {
                float oldListExtents = list.ContentExtents;
                float oldAvailableExtents = oldListExtents - list.viewableArea.y;
                float oldlistPosition = list.ScrollPosition;
                // Turns the normalised position into a distance from the top; for example, 0.05 of
                // 1000 scrollable units is 50.
                float extrapolatedPosition = oldlistPosition * oldAvailableExtents;

                IUIListObject item = list.CreateItem(leaderboardItem, 0);
                LeaderboardItemGUI itemGui = item.gameObject.GetComponent<LeaderboardItemGUI>();
                itemGui.SetContents(firstDisplayed, s.name, s.score, s.platform, s.IsMe, s.goldenFont);

                // recalculate the scroll position
                float itemHeight = (item.TopLeftEdge.y - item.BottomRightEdge.y) + list.itemSpacing;
                // The new row pushes content down by its height plus spacing, so the offset grows
                // by that amount before it is renormalised. For example, (50 + 60) / 1060 is about
                // 0.104, which keeps the same rows on screen and can lift the position past 0.1,
                // ending the loop.
                extrapolatedPosition += itemHeight;
                float newListExtents = list.ContentExtents;
                float newAvailableExtents = newListExtents - list.viewableArea.y;
                float newListPosition = extrapolatedPosition / newAvailableExtents;
                list.ScrollListTo_Internal(newListPosition);

            }
        }

        // create more items on bottom, if possible
        while(list.ScrollPosition > 0.99f && lastDisplayed < l.Count-1)
        {
            // Rows are appended while the view is in the last 1% and later ranks exist; appending
            // does not move the rows above.
            lastDisplayed++;
            Score s = l.ScoreAt(lastDisplayed);
            if(s != null)
            {
                IUIListObject item = list.CreateItem(leaderboardItem);
                LeaderboardItemGUI itemGui = item.gameObject.GetComponent<LeaderboardItemGUI>();
                itemGui.SetContents(lastDisplayed, s.name, s.score, s.platform, s.IsMe, s.goldenFont);
            }
        }

        list.positionItemsImmediately = true;

        // remove items from the top, if they're out of sight
        if(list.ScrollPosition < 1f)
        {
            // Trimming looks only at rows whose GameObject is inactive and stops at the first
            // active one.
            IUIListObject item = list.GetItem(0);
            while(item != null && item.gameObject.activeSelf == false)
            {
                // A top row is removed only when it lies further above the list origin than half
                // the viewable height plus five item spacings. This margin keeps rows near the
                // edge from being destroyed and recreated over and over.
                if(item.transform.localPosition.y + item.transform.parent.localPosition.y > (list.viewableArea.y*0.5) + (list.itemSpacing * 5))
                {
                    firstDisplayed++;

                    // retain scroll position by calculating the extrapolated position
                    float oldListExtents = list.ContentExtents;
                    float oldAvailableExtents = oldListExtents - list.viewableArea.y;
                    float oldlistPosition = list.ScrollPosition;
                    float extrapolatedPosition = oldlistPosition * oldAvailableExtents;

                    float itemHeight = (item.TopLeftEdge.y - item.BottomRightEdge.y) + list.itemSpacing;
                    // Removing a row above the view pulls the content up, so the offset shrinks by
                    // that row's height before it is renormalised against the smaller extent.
                    extrapolatedPosition-=itemHeight;

                    list.RemoveItem(0, true);

                    // recalculate the scroll position again
                    float newListExtents = list.ContentExtents;
                    float newAvailableExtents = newListExtents - list.viewableArea.y;
                    float newListPosition  = extrapolatedPosition / newAvailableExtents;
                    list.ScrollListTo_Internal(newListPosition);

                    item = list.GetItem(0);
                }
                else
                {
                    //there's some items on the top that are out of sight but too close to the screen edge to remove, stop for now
                    break;
                }
            }
        }

        // remove items from the bottom, if they're out of sight
        if(list.ScrollPosition > 0f)
        {
            IUIListObject item = list.GetItem(list.Count-1);
            while(item != null && item.gameObject.activeSelf == false)
            {
                // Mirror of the top test: the row must lie below the origin by more than half the
                // viewable height plus five spacings.
                if(item.transform.localPosition.y + item.transform.parent.localPosition.y < -((list.viewableArea.y*0.5) + (list.itemSpacing * 5)))
                {
                    lastDisplayed --;
                    list.RemoveItem(list.Count-1, true);
                    item = list.GetItem(list.Count-1);
                }
                else
                {
                    //there's some items on the bottom that are out of sight but too close to the screen edge to remove, stop for now
                    break;
                }
            }
        }

        // on scrolling idle, download scores for all scores where we don't have enough information
		float currentListScrollPosition  = list.ScrollPosition;
		// Exact equality with last frame's position counts as idle; any change resets the timer.
		if(currentListScrollPosition == lastListScrollPosition)
        {
            if(downloadDelayTimer <= downloadDelay)
            {
                downloadDelayTimer += Time.deltaTime;
                // Downloads are queued on the frame the timer reaches downloadDelay. After that
                // the timer sits above the delay, so the scan does not repeat until scrolling
                // resets it.
                if(downloadDelayTimer >= downloadDelay)
                {
                    for(int i=firstDisplayed; i<=lastDisplayed; i++)
                    {
                        Score s = l.ScoreAt(i);
                        // A negative playerId marks an entry whose details still have to be
                        // downloaded.
                        if(s != null && s.playerId < 0)
                            l.QueuePositionForDownload(i);
                    }
                }
            }
        }
        else
        {
            downloadDelayTimer = 0;
        }
        lastListScrollPosition = currentListScrollPosition;
    }

    #endregion


    #region Public methods

    public void ShowTopScores()
    {
        // Turning centring off stops later score events from pulling the view back to the player.
        LeaderboardsController.centeringOnMeEnabled = false;
        firstDisplayed = 0;
        RefreshLeaderboard(false);
        list.ScrollPosition = 0f;
    }

    public void ShowMyScore()
    {
        LeaderboardsController.centeringOnMeEnabled = true;
        RefreshLeaderboard();
    }

    public void RefreshLeaderboard(bool center_on_me = true)
    {
        // The scroll position is kept across the clear and restored after rebuilding, unless
        // centring then scrolls to the player.
        float scroll = list.ScrollPosition;
        list.ClearList(true);

        Leaderboard lb = LeaderboardsController.instance.Leaderboard;
        // An empty leaderboard leaves the list empty and both window indices unchanged.
        if (lb.Count == 0)
        {
            return;
        }

        if (center_on_me)
        {
            // Centres the page on the player but keeps it inside the board. With pageSize 20 and
            // Count 60, rank 57 gives min(47, 40) = 40, a window of 40..59; rank 5 gives max(0,
            // -5) = 0.
            firstDisplayed = Mathf.Max(0, Mathf.Min((int)(lb.MyScoreIndex - (pageSize * 0.5)), lb.Count - pageSize));
        }
        else if (firstDisplayed < 0)
        {
            firstDisplayed = 0;
        }
        else
        {
            // Keeps the previous start but clamps it so a full page fits; a start of 50 with Count
            // 60 becomes 40.
            firstDisplayed = Mathf.Max(0, Mathf.Min(firstDisplayed, lb.Count - pageSize));
        }
        // Inclusive end index; the window is shorter than a page when Count is below pageSize.
        lastDisplayed = Mathf.Min(firstDisplayed + pageSize - 1, lb.Count - 1);

        int meIndex = -1;

        int playerId = UserProfile.GetPlayerId();
        for (int i = firstDisplayed; i <= lastDisplayed; i++)
        {
            Score s = lb.ScoreAt(i, true);
            if (s != null)
            {
                IUIListObject item = list.CreateItem(leaderboardItem);
                LeaderboardItemGUI itemGui = item.gameObject.GetComponent<LeaderboardItemGUI>();
                itemGui.SetContents(i, s.name, s.score, s.platform, s.IsMe, s.goldenFont);

                // The player's row is found by comparing against the local profile id rather than
                // by IsMe.
                if (s.playerId == playerId)
                {
                    meIndex = i;
                }
            }
        }

        list.ScrollPosition = scroll;
        if (center_on_me && meIndex >= 0)
        {
            if (lb.Count >= 7)
            {
                // On boards of seven or more entries, the scroll target is kept at least three
                // ranks from either end; rank 0 scrolls to item 3. Subtracting firstDisplayed then
                // turns the rank into a row index in the list.
                meIndex = Mathf.Clamp(meIndex, 3, lb.Count - 4);
            }
            list.ScrollToItem(meIndex - firstDisplayed, 0f);
        }
    }

    public void OnScoresChanged(int first_index, int last_index)
    {
        Leaderboard lb = LeaderboardsController.instance.Leaderboard;

        bool need_to_center = false;

        int myPosition = lb.MyScoreIndex;
        // Recentres if the player's rank is in the changed range, if the change ends just before a
        // player who is last on the board, or if the player's rank differs from the cached one.
        // Any of these is overridden when centring is disabled.
        need_to_center = ((first_index <= myPosition) && (myPosition <= last_index)) ||
                         ((last_index == myPosition - 1) && (lb.Count == myPosition + 1) && (myPosition > 0)) ||
                         (myCachedIndex != myPosition);
        need_to_center &= LeaderboardsController.centeringOnMeEnabled;
        myCachedIndex = myPosition;

        // Without recentring, a change entirely outside the displayed window is ignored; before
        // the first window exists, any change rebuilds.
        if (!need_to_center && firstDisplayed != -1)
        {
            if (last_index < firstDisplayed || first_index > lastDisplayed)
            {
                return;
            }
        }

        RefreshLeaderboard(need_to_center);
    }

    public void ShowLoading()
    {
        loading.gameObject.SetActive(true);
    }
    public void HideLoading()
    {
        loading.gameObject.SetActive(false);
    }


    #endregion
}
