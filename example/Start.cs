/*
 * Drives the game from typed commands. Build resets the engine host, every service and the game's
 * static fields, seeds the leaderboard server, and builds the scene. Run splits a command into a
 * word and an argument and injects the matching input, GUI message or service answer. It then
 * advances at least one 1/30 s frame so the game reacts before the next command. Show reads the
 * resulting state back as text: visible GUI texts, pad hints, an open dialog and the leaderboard
 * rows.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Text;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// The engine's part and no more: builds the scene, runs frames of 1/30 s and turns typed commands into
/// input, GUI button presses and service answers through the stand-ins' host side.
/// </summary>
public static class Start
{
    const float Frame = 1f / 30f;
    /// <summary>
    /// Seeded names cycle through this list; from the second round on, a round number is appended.
    /// </summary>
    static readonly string[] Nicks = { "Ace", "Blaze", "Comet", "Dash", "Echo", "Flux", "Glide", "Hawk", "Ion", "Jet", "Kite", "Lynx" };

    /// <summary>
    /// A fresh engine, fresh services and fresh game statics, the seeded server and the scene. Runs no
    /// frame: the first RunFrame (the caller's `frames N`) wakes everything.
    /// </summary>
    public static void Build(int seededPlayers = 30, bool useDownloadedFiles = false, bool debug = false)
    {
        EngineHost.Clear();
        AdColony.Reset(); Flurry.Reset(); NativeDialog.Reset(); AdNetwork.Reset();
        Billing.Reset(); Steam.Reset(); ReplayService.Reset(); LeaderboardServer.Reset();
        ResetStatics(typeof(GUIController).Assembly);
        // Worked: player 0 is the first nick with score 20. Player 12 is the first nick plus "2",
        // with score 20 + 444 % 180 = 104. Platforms cycle 0, 1, 2, and players 3, 10, 17 and so
        // on are marked golden.
        for (int i = 0; i < seededPlayers; i++)
            LeaderboardServer.Seed(Nicks[i % Nicks.Length] + (i < Nicks.Length ? "" : (i / Nicks.Length + 1).ToString()),
                20 + (i * 37) % 180, i % 3, i % 7 == 3);
        // Statics are cleared before the scene exists, so whatever the new components register
        // lands in fresh fields and events instead of being wiped afterwards.
        Scene.Build(useDownloadedFiles, debug);
    }

    /// <summary>Every static field that is not const or readonly back to default, then the static initializer again.</summary>
    static void ResetStatics(Assembly game)
    {
        // Open generic types are skipped, since their static fields cannot be set without type
        // arguments.
        foreach (Type t in game.GetTypes().Where(t => !t.ContainsGenericParameters))
        {
            // DeclaredOnly handles each field once, in its declaring type. Field-like static
            // events keep their handlers in such fields, so old subscriptions are dropped too.
            // Readonly fields are left for the initializer rerun below.
            foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (!f.IsLiteral && !f.IsInitOnly)
                    f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
            if (t.TypeInitializer != null) Rerun(t.TypeInitializer);
        }
    }

    /// <summary>
    /// Runs a static initializer again. TypeInitializer.Invoke(null, null) does nothing once the type is
    /// initialized (this runtime), so it is called from a small dynamic method instead.
    /// </summary>
    static void Rerun(ConstructorInfo cctor)
    {
        // The final true skips visibility checks so a private static constructor can be called;
        // the method is attached to that constructor's module.
        var dm = new DynamicMethod("rerun", null, Type.EmptyTypes, cctor.Module, true);
        ILGenerator il = dm.GetILGenerator();
        il.Emit(OpCodes.Call, cctor);
        il.Emit(OpCodes.Ret);
        ((Action)dm.CreateDelegate(typeof(Action)))();
    }

    static void Frames(int n)
    {
        // Zero or a negative count still runs one frame.
        for (int i = 0; i < Math.Max(1, n); i++) EngineHost.RunFrame(Frame);
    }

    /// <summary>
    /// Invariant culture, so "0.5" parses the same under any locale.
    /// </summary>
    static float Num(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    public static void Run(string command)
    {
        // Splits into at most two parts: "slide settings 0.5" gives "slide" and "settings 0.5".
        string[] w = command.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0) return;
        string arg = w.Length > 1 ? w[1].Trim() : null;
        GameObject gui = GameObject.Find("GUI");
        switch (w[0])
        {
            // A fractional count is truncated, so "frames 2.7" runs 2 frames.
            case "frames": Frames((int)Num(arg)); break;
            // Seconds become frames at 30 per second, so "wait 1.5" runs 45 frames.
            case "wait": Frames((int)Math.Round(Num(arg) * 30)); break;
            case "press":
                switch (arg)
                {
                    case "Esc": EngineHost.ReleaseKey(KeyCode.Escape); break;
                    case "Return": EngineHost.PressKey(KeyCode.Return); break;
                    default:
                        // The position in this array is the joystick button number: A 0, B 1, X 2,
                        // LB 4, RB 5, Start 7.
                        int b = Array.IndexOf(new[] { "A", "B", "X", null, "LB", "RB", null, "Start" }, arg);
                        // An unknown name prints the usage and returns without running a frame.
                        if (b < 0) { Console.WriteLine("? press A|B|X|LB|RB|Start|Esc|Return"); return; }
                        EngineHost.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), "JoystickButton" + b));
                        break;
                }
                Frames(1);
                break;
            case "click":
                string[] m = arg.Split(' ', 2);
                // The message goes to every component on the GUI object; any text after the first
                // word becomes one string argument.
                if (m.Length > 1) gui.SendMessage(m[0], m[1]); else gui.SendMessage(m[0]);
                Frames(1);
                break;
            case "type":
                UITextField field = gui.transform.Find("Login/iOS_login/TextField").GetComponent<UITextField>();
                field.Focus();
                field.Type(arg ?? "");
                Frames(1);
                break;
            // "right" answers with button 1; anything else answers with 0.
            case "alert": NativeDialog.Answer(arg == "right" ? 1 : 0); Frames(1); break;
            case "slide":
                string[] s = arg.Split(' ');
                // The first word picks the slider: settings, pause, or anything else for the
                // summary screen. The second word is the value.
                string path = s[0] == "settings" ? "SettingsPopup/Slider" : s[0] == "pause" ? "InGameMenu/WindowLower/Slider" : "SummaryScreen/WindowLower/Slider";
                gui.transform.Find(path).GetComponent<UISlider>().DragTo(Num(s[1]));
                Frames(1);
                break;
            case "crash":
            case "pass":
            case "coin":
                // crash makes an obstacle that hits, pass makes an obstacle 200 units aside, and
                // coin makes a coin that hits. The trigger is delivered straight to the main
                // camera's components, without physics.
                Collider thing = Scene.MakeThing(w[0] != "coin", w[0] != "pass");
                GameObject.Find("Main Camera").SendMessage("OnTriggerEnter", thing);
                // The check skips the destroy when a handler has already destroyed the object.
                if (thing) Object.Destroy(thing.gameObject);
                Frames(1);
                break;
            case "banner":
                if (arg == "off") AdNetwork.HideBanner(); else AdNetwork.ShowBanner(1, Num(arg));
                Frames(1);
                break;
            case "scroll":
                gui.transform.Find("MainMenu/Center/Leaderboard/List").GetComponent<UIScrollList>().ScrollPosition = Num(arg);
                Frames(1);
                break;
            case "offer":
                GUIController controller = gui.GetComponent<GUIController>();
                // The argument must be a SpecialOfferType name, or Enum.Parse throws. The flag is
                // set before the offer is shown.
                controller.offerType = (SpecialOfferType)Enum.Parse(typeof(SpecialOfferType), arg);
                controller.inSpecialOffer = true;
                controller.ShowSpecialOffer();
                Frames(1);
                break;
            case "week": LeaderboardServer.CloseWeek(); Frames(1); break;
            case "show": Console.Write(Show()); break;
            default: Console.WriteLine("? unknown command: " + command); break;
        }
    }

    /// <summary>
    /// Anything moved 50 units or more away, such as the panels Scene puts at x = 100, counts as
    /// hidden. activeSelf reads only this object's own flag; parents are covered because Texts
    /// recurses from the top.
    /// </summary>
    static bool InView(Transform t) =>
        t.gameObject.activeSelf && Mathf.Abs(t.localPosition.x) < 50 && Mathf.Abs(t.localPosition.y) < 50;

    static string Text(Transform t, string child)
    {
        Transform c = t.Find(child);
        SpriteText st = c ? c.GetComponent<SpriteText>() : null;
        return st ? st.Text : "";
    }

    /// <summary>The visible texts below t (subtrees out of view or inactive skipped; the leaderboard list apart).</summary>
    static void Texts(Transform t, string prefix, StringBuilder sb)
    {
        foreach (Transform c in t)
        {
            // The leaderboard list is left out here because Show prints its rows separately.
            if (!InView(c) || c.name == "List") continue;
            string p = prefix + c.name;
            SpriteText st = c.GetComponent<SpriteText>();
            // SpriteText takes precedence over UITextField. Newlines are escaped below so each
            // text stays on one output line.
            string text = st ? st.Text : c.GetComponent<UITextField>()?.Content;
            if (!string.IsNullOrEmpty(text)) sb.AppendLine("    " + p + ": " + text.Replace("\n", "\\n"));
            Texts(c, p + "/", sb);
        }
    }

    public static string Show()
    {
        var sb = new StringBuilder();
        GameController gc = GameController.instance;
        // "-" stands for the state when no GameController exists.
        sb.AppendLine($"state: {(gc ? gc.gameState.ToString() : "-")}  coins: {UserProfile.GetCoins()}  ships: {UserProfile.GetLives()}");
        GameObject gui = GameObject.Find("GUI");
        foreach (Transform panel in gui.transform)
        {
            if (!InView(panel)) continue;
            sb.AppendLine("  [" + panel.name + "]");
            Texts(panel, "", sb);
        }
        Transform fps = GameObject.Find("DebugItems").transform.Find("FPS");
        if (fps.gameObject.activeSelf)
            sb.AppendLine($"fps: {fps.GetComponent<SpriteText>().Text} {fps.GetComponent<SpriteText>().color}");
        Transform pad = GameObject.Find("ButtonInput").transform.Find("PadButtonDesc");
        sb.Append("pad:");
        // Groups are listed in the order A, LB, X, B, and inactive groups are skipped.
        if (!InView(pad)) sb.Append(" (out of view)");
        else
            foreach (string b in new[] { "A", "LB", "X", "B" })
            {
                Transform g = pad.Find("Group_" + b);
                if (g.gameObject.activeSelf) sb.Append($" {b}={Text(g, b + "_desc")}");
            }
        sb.AppendLine();
        if (NativeDialog.IsOpen)
            sb.AppendLine($"alert: {NativeDialog.Title} | {NativeDialog.Message} | [{NativeDialog.LeftButton}] [{NativeDialog.RightButton}]");
        UIScrollList list = gui.transform.Find("MainMenu/Center/Leaderboard/List").GetComponent<UIScrollList>();
        sb.AppendLine($"leaderboard: {list.Count} rows");
        for (int i = 0; i < list.Count; i++)
        {
            Transform row = list.GetItem(i).gameObject.transform;
            // The icon is the first active one of And, App and Stm, or "-" when none is active.
            string icon = new[] { "And", "App", "Stm" }.FirstOrDefault(n => row.Find(n).gameObject.activeSelf) ?? "-";
            bool me = row.Find("MeFrame").gameObject.activeSelf;
            Material font = row.Find("Name").GetComponent<Renderer>().sharedMaterial;
            // A leading "~" marks an inactive row. Index, name and hiscore are padded to widths 4,
            // -12 and 6. "golden" appears when the name's material is the one named GoldenFont.
            sb.AppendLine($"  {(row.gameObject.activeSelf ? " " : "~")}{Text(row, "Index"),4} {Text(row, "Name"),-12} {Text(row, "Hiscore"),6} {icon}"
                + (me ? " ME" : "") + (font != null && font.name == "GoldenFont" ? " golden" : ""));
        }
        return sb.ToString();
    }
}
