/*
 * Keeps the local Leaderboard in step with the leaderboard server once enabled. Enabling registers
 * the player if needed and loads the page around the player's rank, the weekly rewards and last
 * week's top ten. Entering the main menu repeats these downloads. Game over submits a better speed
 * first and then reloads the page. Update fetches any positions the Leaderboard has queued.
 * Tournament rewards are granted once per results week, with the seen week stored in PlayerPrefs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Talks to the leaderboard server: registers the player, downloads the weekly table into
/// Leaderboard, submits the run's speed at game over, and fetches the weekly tournament's rewards
/// and last week's results.
/// </summary>
public class LeaderboardsController : MonoBehaviour
{
    public static LeaderboardsController instance;

    public static bool centeringOnMeEnabled = true;

    public delegate void TournamentRewardsDownloadedHandler();
    public static event TournamentRewardsDownloadedHandler OnTournamentRewardsDownloaded;

    public delegate void TournamentResultsDownloadedHandler();
    public static event TournamentResultsDownloadedHandler OnTournamentResultsDownloaded;

    private const string SeenWeekKey = "TournamentResultsSeenWeek";
    private const int pageSize = 20;

    /// <summary>
    /// Gates every server call; only SetEnabled changes it.
    /// </summary>
    private bool isEnabled;
    private ArrayList rewards = new ArrayList();
    private ArrayList results = new ArrayList();
    private int resultsWeek;

    public Leaderboard Leaderboard { get; private set; }

    void Awake()
    {
        instance = this;
        Leaderboard = new Leaderboard();
        GameController.OnGameOver += OnGameOver;
        GUIController.OnMainMenuEntered += OnMainMenuEntered;
    }

    void OnDestroy()
    {
        GameController.OnGameOver -= OnGameOver;
        GUIController.OnMainMenuEntered -= OnMainMenuEntered;
    }

    void Start()
    {
        if (UserProfile.IsPlayerLogged())
            SetEnabled(true);
    }

    void Update()
    {
        if (!isEnabled)
            return;
        // Downloads the queued positions, one server request per run of consecutive positions.
        List<int> positions = Leaderboard.TakeQueued();
        int i = 0;
        // Worked: queued 3, 4, 5, 9 gives Range(3, 3) and Range(9, 1), then ScoresChanged(3, 5)
        // and (9, 9). Runs are found only between neighbours in list order.
        while (i < positions.Count)
        {
            int first = positions[i];
            while (i + 1 < positions.Count && positions[i + 1] == positions[i] + 1)
                i++;
            int last = positions[i++];
            StoreEntries(first, LeaderboardServer.Range(first, last - first + 1));
            Leaderboard.ScoresChanged(first, last);
        }
    }

    public void SetEnabled(bool enable)
    {
        isEnabled = enable;
        if (!enable)
            return;
        // An id of zero or less means the player is not registered yet, so registration happens
        // once and the new id is stored.
        if (UserProfile.GetPlayerId() <= 0)
            UserProfile.SetPlayerId(LeaderboardServer.Register(UserProfile.GetNick(), (int)Leaderboard.Platform.Windows));
        DownloadPage();
        DownloadTournament();
    }

    /// <summary>
    /// Reloads the table from the server with the page around the player's rank (or the top page).
    /// </summary>
    private void DownloadPage()
    {
        int oldCount = Leaderboard.Count;
        int myId = UserProfile.GetPlayerId();
        int myIndex = LeaderboardServer.RankOf(myId);
        Leaderboard.Reset(LeaderboardServer.Count, myIndex);
        // Worked: with 100 players and rank 50, first = max(0, min(40, 80)) = 40. An unranked
        // player (rank -1) or a table of 5 both clamp to 0, the top page.
        int first = Mathf.Max(0, Mathf.Min(myIndex - pageSize / 2, Leaderboard.Count - pageSize));
        StoreEntries(first, LeaderboardServer.Range(first, pageSize));
        // Takes the larger of the old and new counts, so rows left over after the table shrank are
        // refreshed too.
        int last = Mathf.Max(oldCount, Leaderboard.Count) - 1;
        if (last >= 0)
            Leaderboard.ScoresChanged(0, last);
    }

    private void StoreEntries(int first, List<LeaderboardServer.Entry> entries)
    {
        for (int i = 0; i < entries.Count; i++)
            Leaderboard.Store(first + i, ToScore(entries[i]));
    }

    private static Score ToScore(LeaderboardServer.Entry e)
    {
        Score s = new Score();
        s.playerId = e.id;
        s.name = e.name;
        s.score = e.score;
        s.platform = (Leaderboard.Platform)e.platform;
        s.goldenFont = e.golden;
        return s;
    }

    private void DownloadTournament()
    {
        // Copied, so the list stays fixed until the next download.
        rewards = new ArrayList(LeaderboardServer.Rewards);
        if (OnTournamentRewardsDownloaded != null)
            OnTournamentRewardsDownloaded();

        results = new ArrayList();
        foreach (LeaderboardServer.Entry e in LeaderboardServer.LastWeekTop)
        {
            // Only the first ten entries are kept.
            if (results.Count < 10)
                results.Add(ToScore(e));
        }
        // The results belong to the week before the server's current one.
        resultsWeek = LeaderboardServer.Week - 1;
        if (OnTournamentResultsDownloaded != null)
            OnTournamentResultsDownloaded();
    }

    private void OnMainMenuEntered()
    {
        if (!isEnabled)
            return;
        DownloadPage();
        DownloadTournament();
    }

    private void OnGameOver()
    {
        if (!isEnabled)
            return;
        int myId = UserProfile.GetPlayerId();
        // The display speed is truncated, so 57.9 is scored as 57.
        int speed = (int)GameObject.Find("Tube").GetComponent<TubeGenerator>().displaySpeed;
        int rank = LeaderboardServer.RankOf(myId);
        // An unranked player's best counts as 0, so any positive speed is submitted.
        int best = rank < 0 ? 0 : LeaderboardServer.Range(rank, 1)[0].score;
        bool beaten = speed > best;
        if (beaten)
            LeaderboardServer.Submit(myId, speed, UserProfile.GetGoldenFontBought());
        DownloadPage();
        if (beaten)
            Leaderboard.MyScoreChanged(true);
    }

    public ArrayList GetTournamentRewards()
    {
        return rewards;
    }

    public ArrayList GetTournamentResults()
    {
        return results;
    }

    public bool HasNewTournamentResults()
    {
        return results.Count > 0 && resultsWeek > PlayerPrefs.GetInt(SeenWeekKey, 0);
    }

    /// <summary>
    /// Gives the player the reward of last week's place (positions past the reward list get its
    /// last value) and marks those results as seen.
    /// </summary>
    public void GrantAndClearTournamentResults()
    {
        if (!HasNewTournamentResults())
            return;
        int myId = UserProfile.GetPlayerId();
        for (int i = 0; i < results.Count; i++)
        {
            // Worked: with rewards 100, 50 and 20 and the player at index 4, the player receives
            // 20.
            if (((Score)results[i]).playerId == myId && rewards.Count > 0)
                UserProfile.AddCoins((int)rewards[Mathf.Min(i, rewards.Count - 1)]);
        }
        // Recording the week and clearing results makes any later call return at the check above.
        PlayerPrefs.SetInt(SeenWeekKey, resultsWeek);
        results = new ArrayList();
    }
}
