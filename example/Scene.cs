/*
 * Builds the whole object tree from the text table in Table, then sets the few values that a
 * component name alone cannot express. Each table line is first expanded by Expand, then split at
 * the colon into a path and a list of component names. An unindented line makes a new root and
 * remembers it by name. An indented line is walked below the latest root by MakePath, which reuses
 * objects already made. Add resolves each name by reflection and attaches it at most once, in the
 * order written. MakeThing is separate and needs the tagged main camera that Build sets up.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Builds the game's scene from a table: "path: Component, Component". A line without indent
/// names a root object; an indented line is a path below the last root. Objects are made along the path.
/// </summary>
public static class Scene
{
    /// <summary>
    /// Components on one line are added left to right, so on GUI the GameController is added before
    /// GUIController. A line with no colon only creates objects, and a line holding "{01..10}"
    /// stands for ten lines.
    /// </summary>
    static readonly string[] Table =
    {
        "GUI: Camera, GameController, GUIController, LifeCountdown, SocialPlatformController, DownloadManager, LeaderboardsController, AdColonyController, ColliderStats, AdMobBannerController",
        "  HUD/TopRight/Pause",
        "  HUD/Center/NewSpeedInfo: SpriteText, Animation",
        "  HUD/Center/NewSpeedInfo/speed: SpriteText",
        "  HUD/Center/BackgroundParent/Background: SpriteText, SpeedCounter",
        "  HUD/Left/Down/CompetitionProgressBar: UIProgressBar",
        "  MainMenu/Center/StartingSpeed: SpriteText",
        "  MainMenu/Center/But_Slower: UIButton",
        "  MainMenu/Center/But_Faster: UIButton, Animation",
        "  MainMenu/Center/But_Play: UIButton",
        "  MainMenu/Center/But_Play/Label: SpriteText",
        "  MainMenu/Center/But_Play/Lives/LivesCounter: SpriteText",
        "  MainMenu/Center/But_Shop: UIButton",
        "  MainMenu/Center/But_Replay: UIButton",
        "  MainMenu/Center/LockedPanel/Locked: SpriteText",
        "  MainMenu/Center/LockedPanel/LeftFrame/GoBack/Text: SpriteText",
        "  MainMenu/Center/LockedPanel/RightFrame",
        "  MainMenu/Center/Leaderboard: LeaderboardGUI",
        "  MainMenu/Center/Leaderboard/List: UIScrollList",
        "  MainMenu/Center/Leaderboard/Loading",
        "  MainMenu/Center/But_MyAndTopScore/Info: SpriteText",
        "  MainMenu/Center/WeeklyFrame/WeeklyTimeout: SpriteText",
        "  MainMenu/Center/WeeklyFrame/WeeklyBonus: SpriteText",
        "  InGameMenu/WindowUpper/But_Sounds/OffSign: Renderer",
        "  InGameMenu/WindowUpper/But_Music/OffSign: Renderer",
        "  InGameMenu/WindowLower/Slider: UISlider",
        "  LBInfoPanel/WeeklyFrame/WeeklyTimeout: SpriteText",
        "  LBInfoPanel/frame/WeeklyBonus_01: SpriteText",
        "  LBInfoPanel/frame/WeeklyBonus_02: SpriteText",
        "  LBInfoPanel/frame/WeeklyBonus_03: SpriteText",
        "  LBInfoPanel/frame/WeeklyBonus_04: SpriteText",
        "  Counters/CoinsCounter/CoinsCounter: SpriteText",
        "  Counters/CoinsCounter/But_Coins: UIButton",
        "  Counters/ShipsCounter/ShipsCounter: SpriteText",
        "  SummaryScreen/WindowUpper/Coins/CoinsCounter: SpriteText",
        "  SummaryScreen/WindowUpper/LowerPart/SpeedValue: SpriteText",
        "  SummaryScreen/WindowUpper/LowerPart/UnlockInfo: SpriteText",
        "  SummaryScreen/WindowUpper/HidePart_ifNoHiscore: Animation",
        "  SummaryScreen/WindowUpper/HidePart_ifNoHiscore/ShipsRestored: SpriteText",
        "  SummaryScreen/WindowLower/Slider: UISlider",
        "  SummaryScreen/But_PlayAgain/Lives/LivesCounter: SpriteText",
        "  SummaryScreen/But_Replay", "  SummaryScreen/ReplayButtonBackground", "  SummaryScreen/But_Menu", "  SummaryScreen/Lives",
        "  SaveMe/Coins: SpriteText",
        "  SaveMe/Frame/ProgressCircle/VanishingCake: ProgressCircle",
        "  SaveMe/Frame/But_Repair: UIButton",
        "  SaveMe/Frame/But_Repair/AdsVersion",
        "  SaveMe/Frame/But_Repair/CoinsVersion/price: SpriteText",
        "  SaveMe/Frame/CurrentLabel: SpriteText",
        "  SaveMe/Frame/MaxLabel: SpriteText",
        "  SaveMe/Frame/ProgressBar: UIProgressBar",
        "  SettingsPopup/But_RestorePur", "  SettingsPopup/But_SignIn: UIButton", "  SettingsPopup/Controller", "  SettingsPopup/WindowLower",
        "  SettingsPopup/But_Achievements: UIButton",
        "  SettingsPopup/But_Leaderboards: UIButton",
        "  SettingsPopup/But_Sounds/OffSign: Renderer",
        "  SettingsPopup/But_Music/OffSign: Renderer",
        "  SettingsPopup/Slider: UISlider",
        "  SettingsPopup/But_ToggleFullscreen/title: SpriteText",
        "  Shop/CoinsPanel/Button", "  Shop/ShipsPanel", "  Shop/ShopPanel/Button",
        "  Shop/Radiobuttons/Ships: UIRadioBtn",
        "  Shop/Radiobuttons/Shop: UIRadioBtn",
        "  Shop/Radiobuttons/Coins: UIRadioBtn",
        "  QuitConfirmation",
        "  Login/But_OK: UIButton",
        "  Login/androidLogin",
        "  Login/iOS_login/TextField: UITextField",
        "  Login/iOS_login/TextField/TextField - caret: Renderer",
        "  Shortbreak",
        "  SpecialOffer/PopupTitle: SpriteText",
        "  SpecialOffer/Glow: Animation",
        "  LBRewadsPanel/Position_{01..10}/And", "  LBRewadsPanel/Position_{01..10}/App",
        "  LBRewadsPanel/Position_{01..10}/Index: SpriteText", "  LBRewadsPanel/Position_{01..10}/MeFrame",
        "  LBRewadsPanel/Position_{01..10}/Name: SpriteText", "  LBRewadsPanel/Position_{01..10}/Score: SpriteText",
        "  LBRewadsPanel/Position_{01..10}/Reward: SpriteText",
        "Main Camera: Camera, AudioSource, Pilot, CollisionDetector",
        "  SoundParent: CollisionSoundManager",
        "  SoundParent/DeathSound: AudioSource",
        "  SoundParent/CoinSound: AudioSource",
        "  SoundParent/ObstacleSound: AudioSource",
        "Tube: TubeGenerator",
        "DebugItems: DebugItems",
        "  FPS: SpriteText, FpsCounter",
        "ButtonInput: ButtonInputListener",
        "  PadButtonDesc/Gradient",
        "  PadButtonDesc/Group_A/A_desc: SpriteText",
        "  PadButtonDesc/Group_LB/LB_desc: SpriteText",
        "  PadButtonDesc/Group_X/X_desc: SpriteText",
        "  PadButtonDesc/Group_B/B_desc: SpriteText",
        // the leaderboard row prefab: an inactive root, not in the scene
        "LeaderboardItem: UIListItemContainer, LeaderboardItemGUI",
        "  And", "  App", "  Stm", "  MeFrame",
        "  Hiscore: SpriteText", "  Name: SpriteText", "  Index: SpriteText",
    };

    /// <summary>Panels GUIController expects out of view (100 to the right) until it shows them.</summary>
    static readonly string[] Hidden = { "HUD", "InGameMenu", "LBInfoPanel", "SummaryScreen", "SaveMe", "SettingsPopup",
        "Shop", "QuitConfirmation", "Login", "SpecialOffer", "LBRewadsPanel" };

    public static void Build(bool useDownloadedFiles, bool debug)
    {
        // Roots are keyed by name; a second root with the same name would replace the entry while
        // both objects stay in the scene.
        var roots = new Dictionary<string, GameObject>();
        // The table opens with a root line, so root is set before the first indented line reaches
        // MakePath.
        GameObject root = null;
        foreach (string raw in Table.SelectMany(Expand))
        {
            // Trim removes the indent before splitting: "  HUD/Center/NewSpeedInfo: SpriteText,
            // Animation" gives the path "HUD/Center/NewSpeedInfo" and the names "SpriteText" and
            // "Animation".
            string[] parts = raw.Trim().Split(':');
            string path = parts[0].Trim();
            GameObject go;
            // The indent test uses the untrimmed line, because the trimmed one has lost it.
            if (!raw.StartsWith(" "))
            {
                go = root = new GameObject(path);
                roots[path] = go;
                // The root is made inactive before the following lines add its components and
                // children.
                if (path == "LeaderboardItem") go.SetActive(false); // a prefab: its Awake runs in each clone
            }
            else
                go = MakePath(root, path);
            // Without a colon there is only one part, so only the path's objects are made.
            if (parts.Length > 1)
                foreach (string c in parts[1].Split(',').Select(s => s.Trim()))
                    Add(go, c);
        }

        GameObject gui = roots["GUI"];
        // Each Hidden panel is moved to local x = 100, twice the 50 that Start.InView accepts, so
        // it counts as out of view while staying active.
        foreach (string p in Hidden) gui.transform.Find(p).localPosition = Vector3.right * 100;
        Camera guiCam = gui.GetComponent<Camera>();
        guiCam.orthographic = true;
        guiCam.orthographicSize = 5;
        DownloadManager dm = gui.GetComponent<DownloadManager>();
        dm.files = new[] { "balance.xml" };
        // A file URI for the Resources/Balance folder under the program's base directory. It ends
        // in a separator, so it names the folder itself rather than a file called Balance.
        dm.ftpStandalone = new Uri(Path.Combine(AppContext.BaseDirectory, "Resources", "Balance") + Path.DirectorySeparatorChar).AbsoluteUri;
        // LeaderboardGUI is handed the inactive LeaderboardItem root built from the table's last
        // lines.
        gui.transform.Find("MainMenu/Center/Leaderboard").GetComponent<LeaderboardGUI>().leaderboardItem = roots["LeaderboardItem"];
        UIScrollList list = gui.transform.Find("MainMenu/Center/Leaderboard/List").GetComponent<UIScrollList>();
        list.viewableArea = new Vector2(10, 8);
        list.itemSpacing = 0.2f; // LeaderboardGUI drops rows five spacings past the view: more than half a row, or a row paged in is dropped at once
        // Start.Show recognises golden rows by this exact material name.
        gui.GetComponent<GUIController>().goldenFontMaterial = new Material { name = "GoldenFont" };
        // The tag makes Camera.main return this object, which MakeThing depends on.
        roots["Main Camera"].tag = "MainCamera";
        roots["DebugItems"].GetComponent<DebugItems>().useDownloadedFiles = useDownloadedFiles;
        roots["DebugItems"].GetComponent<DebugItems>().show = debug;
    }

    /// <summary>"A/Position_{01..10}/B" gives ten lines.</summary>
    static IEnumerable<string> Expand(string line)
    {
        // Only the literal "{01..10}" is recognised; a line without it passes through as the
        // single item.
        int open = line.IndexOf("{01..10}", StringComparison.Ordinal);
        if (open < 0) return new[] { line };
        // Every occurrence is replaced by the same two-digit number, so "Position_{01..10}"
        // becomes Position_01 through Position_10.
        return Enumerable.Range(1, 10).Select(i => line.Replace("{01..10}", i.ToString("00")));
    }

    /// <summary>
    /// Walks the path one name at a time from root, looking each name up among the current object's
    /// direct children and creating it only when absent. A later line such as
    /// "HUD/Center/NewSpeedInfo/speed" therefore reuses HUD, Center and NewSpeedInfo and creates
    /// only speed. Returns the last object on the path.
    /// </summary>
    static GameObject MakePath(GameObject root, string path)
    {
        Transform t = root.transform;
        foreach (string name in path.Split('/'))
        {
            Transform child = t.Find(name);
            if (child == null)
            {
                child = new GameObject(name).transform;
                // A new object starts at the scene's top level and is then moved under the current
                // parent.
                child.parent = t;
            }
            t = child;
        }
        return t.gameObject;
    }

    /// <summary>
    /// Looks the name up first in the game's assembly (SpriteText, UIButton), then as a UnityEngine
    /// type (Camera becomes UnityEngine.Camera), then unqualified in the engine assembly. Throws
    /// ArgumentException when none of these matches. If the object already has a component of that
    /// type, that component is returned, so a type listed twice for one object is added once.
    /// </summary>
    public static Component Add(GameObject go, string typeName)
    {
        Type type = typeof(GUIController).Assembly.GetType(typeName)
            ?? typeof(GameObject).Assembly.GetType("UnityEngine." + typeName)
            ?? typeof(GameObject).Assembly.GetType(typeName)
            ?? throw new ArgumentException("no component type " + typeName);
        return go.GetComponent(type) ?? go.AddComponent(type);
    }

    /// <summary>
    /// An obstacle (or a coin) at the ship's position; the obstacle's mesh is a big triangle around the
    /// ship's x,y (CollisionDetector tests the mesh in the obstacle's local space). Without hit, all of it
    /// stands 200 to the right, so the trigger fires but the mesh misses: a near pass.
    /// </summary>
    public static Collider MakeThing(bool obstacle, bool hit = true)
    {
        // Relies on the main camera tag set in Scene.Build.
        Transform ship = Camera.main.transform;
        Vector3 p = ship.position + (hit ? Vector3.zero : Vector3.right * 200);
        GameObject go = new GameObject(obstacle ? "Obstacle" : "Coin");
        go.transform.position = p;
        if (obstacle)
        {
            go.AddComponent<Obstacle>();
            Mesh mesh = new Mesh();
            // Worked in mesh coordinates with the ship at (0, 0, 0). With hit, the triangle is
            // (-50,-50), (50,-50), (0,50) and encloses x 0, y 0. Without hit, p is (200, 0, 0),
            // the triangle spans x 150 to 250, and the ship's x of 0 lies outside it.
            mesh.vertices = new[] { new Vector3(p.x - 50, p.y - 50, 0), new Vector3(p.x + 50, p.y - 50, 0), new Vector3(p.x, p.y + 50, 0) };
            mesh.triangles = new[] { 0, 1, 2 };
            go.AddComponent<MeshFilter>().mesh = mesh;
        }
        else
        {
            // A coin gets a Renderer and CoinHider but no mesh; only obstacles carry geometry.
            Add(go, "Renderer");
            go.AddComponent<CoinHider>();
        }
        // The returned BoxCollider is what Start.Run hands to OnTriggerEnter.
        return go.AddComponent<BoxCollider>();
    }
}
