using System.Collections.Generic;

/// <summary>
/// The downloaded part of the weekly leaderboard: Count positions, of which only some are known.
/// LeaderboardsController fills it and downloads the positions queued here.
/// </summary>
public class Leaderboard
{
    public enum Platform { Android, IOS, Windows }

    public delegate void ScoresChangedHandler(int first, int last);
    public static event ScoresChangedHandler OnScoresChanged;

    public delegate void MyScoreChangedHandler(bool centerOnMe);
    public static event MyScoreChangedHandler OnMyScoreChanged;

    private Dictionary<int, Score> scores = new Dictionary<int, Score>();
    private List<int> queued = new List<int>();

    public int Count { get; private set; }

    private int myScoreIndex = -1;

    public int MyScoreIndex
    {
        get { return myScoreIndex; }
    }

    public Score ScoreAt(int i)
    {
        return ScoreAt(i, false);
    }

    public Score ScoreAt(int i, bool queueIfMissing)
    {
        if (i < 0 || i >= Count)
            return null;
        Score s;
        if (scores.TryGetValue(i, out s))
            return s;
        if (queueIfMissing)
            QueuePositionForDownload(i);
        return new Score();
    }

    public void QueuePositionForDownload(int i)
    {
        if (i >= 0 && i < Count && !scores.ContainsKey(i) && !queued.Contains(i))
            queued.Add(i);
    }

    /// <summary>Drops what was known: a new table of count positions with the player at myIndex.</summary>
    public void Reset(int count, int myIndex)
    {
        scores.Clear();
        queued.Clear();
        Count = count;
        myScoreIndex = myIndex;
    }

    public void Store(int index, Score s)
    {
        scores[index] = s;
        queued.Remove(index);
    }

    /// <summary>Hands out the queued positions in ascending order and empties the queue.</summary>
    public List<int> TakeQueued()
    {
        List<int> taken = new List<int>(queued);
        queued.Clear();
        taken.Sort();
        return taken;
    }

    public static void ScoresChanged(int first, int last)
    {
        if (OnScoresChanged != null)
            OnScoresChanged(first, last);
    }

    public static void MyScoreChanged(bool centerOnMe)
    {
        if (OnMyScoreChanged != null)
            OnMyScoreChanged(centerOnMe);
    }
}
