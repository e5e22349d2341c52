/// <summary>
/// One leaderboard entry. A playerId below 0 marks a position whose details are not downloaded yet.
/// </summary>
public class Score
{
    public string name = "...";
    public int score;
    public Leaderboard.Platform platform;
    public int playerId = -1;
    public bool goldenFont;

    public bool IsMe
    {
        get { return playerId >= 0 && playerId == UserProfile.GetPlayerId(); }
    }
}
