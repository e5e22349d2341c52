// Stands in for the online leaderboard server: players, the weekly table, its rewards and last week's top ten.
using System.Collections.Generic;

public static class LeaderboardServer
{
    public class Entry
    {
        public int id;
        public string name;
        public int score;
        public int platform;   // 0 Android, 1 IOS, 2 Windows
        public bool golden;
        internal int order;    // when the score was reached: earlier ranks first on equal scores

        internal Entry Copy() { return (Entry)MemberwiseClone(); }
    }

    static readonly Dictionary<int, Entry> players = new Dictionary<int, Entry>();
    static readonly List<Entry> week = new List<Entry>();
    static int nextId = 1, nextOrder;

    public static int[] Rewards = { 500, 300, 200, 100 };
    public static List<Entry> LastWeekTop { get; private set; } = new List<Entry>();
    // Number of the running week; the results in LastWeekTop are those of week Week - 1.
    public static int Week { get; private set; } = 1;

    public static int Count { get { return week.Count; } }

    public static int Register(string nick, int platform)
    {
        Entry e = new Entry { id = nextId++, name = nick, platform = platform };
        players[e.id] = e;
        return e.id;
    }

    // Keeps the week's best score of the player.
    public static void Submit(int id, int score, bool golden)
    {
        Entry e;
        if (!players.TryGetValue(id, out e))
            return;
        e.golden = golden;
        if (week.Contains(e) && e.score >= score)
            return;
        e.score = score;
        e.order = nextOrder++;
        if (!week.Contains(e))
            week.Add(e);
        week.Sort((a, b) => a.score != b.score ? b.score.CompareTo(a.score) : a.order.CompareTo(b.order));
    }

    public static int RankOf(int id)
    {
        return week.FindIndex(e => e.id == id);
    }

    public static List<Entry> Range(int first, int count)
    {
        List<Entry> range = new List<Entry>();
        for (int i = System.Math.Max(0, first); i < first + count && i < week.Count; i++)
            range.Add(week[i].Copy());
        return range;
    }

    // Host side.
    public static int Seed(string name, int score, int platform, bool golden)
    {
        int id = Register(name, platform);
        Submit(id, score, golden);
        return id;
    }

    public static void CloseWeek()
    {
        LastWeekTop = Range(0, 10);
        week.Clear();
        Week++;
    }

    public static void Reset()
    {
        players.Clear();
        week.Clear();
        LastWeekTop = new List<Entry>();
        nextId = 1;
        nextOrder = 0;
        Week = 1;
        Rewards = new[] { 500, 300, 200, 100 };
    }
}
