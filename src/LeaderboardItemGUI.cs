/*
 * Fills one leaderboard row with a platform icon, score, rank, name, an own-entry frame and
 * optionally a golden font. Awake looks up the child objects by name, so SetContents relies on
 * Awake having run first.
 */
using UnityEngine;

/// <summary>
/// Represents an item in a LeaderboardGUI list.
/// </summary>
public class LeaderboardItemGUI : MonoBehaviour
{
    Transform iconAndroid;
    Transform iconApple;
    Transform iconSteam;
    SpriteText labelScore;
    SpriteText labelName;
    SpriteText labelPosition;
    Transform meFrame;


    void Awake()
    {
        iconAndroid = transform.Find("And");
        iconApple = transform.Find("App");
        iconSteam = transform.Find("Stm");
        labelScore = transform.Find("Hiscore").GetComponent<SpriteText>();
        labelName = transform.Find("Name").GetComponent<SpriteText>();
        labelPosition = transform.Find("Index").GetComponent<SpriteText>();
        meFrame = transform.Find("MeFrame");
    }

    public void SetContents(int position, string name, int score, Leaderboard.Platform platform, bool myself, bool golden_font)
    {
        // The player's own row shows the Steam icon whatever platform is passed.
        if (myself)
        {
            iconApple.gameObject.SetActive(false);
            iconAndroid.gameObject.SetActive(false);
            iconSteam.gameObject.SetActive(true);
        }
        else
        {
            iconAndroid.gameObject.SetActive(platform == Leaderboard.Platform.Android);
            iconApple.gameObject.SetActive(platform == Leaderboard.Platform.IOS);
            iconSteam.gameObject.SetActive(platform == Leaderboard.Platform.Windows);
        }
        labelScore.Text = string.Format("{0}", score);
        labelName.Text = name;
        // position is zero-based, so rank 0 is displayed as 1.
        labelPosition.Text = string.Format("{0}", position + 1);
        meFrame.gameObject.SetActive(myself);

        // The player's own row also gets the golden font when the profile has bought it.
        if (myself && UserProfile.GetGoldenFontBought())
        {
            golden_font = true;
        }

        SetGoldenFont(golden_font);
    }

    public void SetGoldenFont( bool golden_font)
    {
        // Passing false leaves the labels' current font as it is.
        if (golden_font)
        {
            GUIController.Instance().GoldenFont(labelPosition );
            GUIController.Instance().GoldenFont(labelName );
            GUIController.Instance().GoldenFont(labelScore );
        }        
    }
}
