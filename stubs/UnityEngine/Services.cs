// Stand-in for the Unity engine's static services (not the real engine): time, input, screen, application, log, prefs, resources, web, gizmos, social.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
        public static int frameCount { get; internal set; }
        static float scale = 1f;
        public static float timeScale { get { return scale; } set { scale = Math.Max(0f, value); } }

        internal static void Reset()
        {
            deltaTime = realtimeSinceStartup = 0f;
            frameCount = 0;
            scale = 1f;
        }
    }

    public enum KeyCode
    {
        Return = 13, Escape = 27,
        JoystickButton0 = 330, JoystickButton1, JoystickButton2, JoystickButton4 = 334,
        JoystickButton5, JoystickButton7 = 337
    }

    /// <summary>This frame's input, set by the host (EngineHost) and cleared after each frame.</summary>
    public static class Input
    {
        internal static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> up = new HashSet<KeyCode>();
        internal static readonly HashSet<int> mouseUp = new HashSet<int>();
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
        public static bool anyKeyDown { get { return down.Count > 0; } }
        public static bool GetMouseButtonUp(int button) { return mouseUp.Contains(button); }
        /// <summary>
        /// An axis with no value this frame gives 0 here, unlike Unity, which throws an
        /// ArgumentException for an axis name that is not set up.
        /// </summary>
        public static float GetAxis(string axisName) { return axes.TryGetValue(axisName, out float v) ? v : 0f; }
        public static string[] GetJoystickNames() { return (string[])EngineHost.JoystickNames.Clone(); }

        internal static void EndFrame() { down.Clear(); up.Clear(); mouseUp.Clear(); axes.Clear(); }
        internal static void Reset() { EndFrame(); }
    }

    public struct Resolution
    {
        public int width, height;
    }

    public static class Screen
    {
        public static int width { get; private set; }
        public static int height { get; private set; }
        public static bool fullScreen { get; set; }
        public static bool lockCursor { get; set; }
        public static bool showCursor { get; set; }

        /// <summary>Ascending, like the engine lists them.</summary>
        public static Resolution[] resolutions
        {
            get
            {
                // A fixed list of four modes, the same on every machine, unlike Unity, which
                // reports the modes the display supports.
                return new[] {
                    new Resolution { width = 800, height = 600 },
                    new Resolution { width = 1024, height = 768 },
                    new Resolution { width = 1280, height = 720 },
                    new Resolution { width = 1920, height = 1080 } };
            }
        }

        /// <summary>
        /// Width, height and fullScreen change at once here, unlike Unity, where the switch takes
        /// effect when the current frame ends.
        /// </summary>
        public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }

        static Screen() { Reset(); }
        internal static void Reset() { width = 1280; height = 720; fullScreen = false; lockCursor = false; showCursor = true; }
    }

    public static class Application
    {
        static string dataPath;

        /// <summary>A folder under the temp dir; created when read.</summary>
        public static string persistentDataPath
        {
            get
            {
                // A temp folder keyed by process id, so files do not carry over between runs,
                // unlike Unity's lasting per-application folder.
                if (dataPath == null) dataPath = Path.Combine(Path.GetTempPath(), "engine-standin-data", Environment.ProcessId.ToString());
                Directory.CreateDirectory(dataPath);
                return dataPath;
            }
        }

        /// <summary>
        /// Only sets a flag for the host to read and the process keeps running, unlike Unity, which
        /// closes the player.
        /// </summary>
        public static void Quit() { EngineHost.QuitRequested = true; }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.Out.WriteLine(message ?? "Null"); }
        public static void LogWarning(object message) { Console.Out.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.Out.WriteLine("Error: " + message); }
        public static void LogException(Exception exception) { LogError(exception); }
    }

    /// <summary>Kept in memory; a key holds one type, reading it as another gives the default.</summary>
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static int GetInt(string key, int defaultValue = 0) { return values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0f) { return values.TryGetValue(key, out object v) && v is float f ? f : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
        public static void SetInt(string key, int value) { values[key] = value; }
        public static void SetFloat(string key, float value) { values[key] = value; }
        public static void SetString(string key, string value) { values[key] = value; }
        public static bool HasKey(string key) { return values.ContainsKey(key); }
        public static void DeleteAll() { values.Clear(); }
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public static class Resources
    {
        /// <summary>A TextAsset from the Resources folder beside the build output (path without extension), or null.</summary>
        public static Object Load(string path)
        {
            string full = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            string dir = Path.GetDirectoryName(full), file = full + ".xml";
            if (!File.Exists(file))
            {
                file = null;
                if (Directory.Exists(dir))
                    foreach (string f in Directory.GetFiles(dir, Path.GetFileName(full) + ".*")) { file = f; break; }
                if (file == null) return null;
            }
            byte[] bytes = File.ReadAllBytes(file);
            return new TextAsset { name = Path.GetFileName(full), text = WWW.Decode(bytes) };
        }
    }

    /// <summary>Fetches file:// and http(s):// URLs in a background task; error is null on success.</summary>
    public class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        readonly Task task;
        byte[] data;
        string failure;

        public WWW(string url)
        {
            this.url = url;
            task = Task.Run(() => Fetch());
        }

        public string url { get; private set; }
        public bool isDone { get { return task.IsCompleted; } }
        public string error { get { return isDone ? failure : null; } }
        public byte[] bytes { get { return isDone && data != null ? data : new byte[0]; } }
        public string text { get { return Decode(bytes); } }
        /// <summary>
        /// Disposing does not stop the background fetch, unlike Unity, which aborts a pending
        /// download.
        /// </summary>
        public void Dispose() { }

        void Fetch()
        {
            try
            {
                if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                    data = File.ReadAllBytes(new Uri(url).LocalPath);
                else if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                {
                    using (HttpResponseMessage r = client.GetAsync(url).GetAwaiter().GetResult())
                    {
                        if (r.IsSuccessStatusCode) data = r.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                        else failure = (int)r.StatusCode + " " + r.ReasonPhrase;
                    }
                }
                else failure = "Unsupported URL: " + url;
            }
            catch (Exception e) { failure = e.Message; }
        }

        /// <summary>Used by the coroutine scheduler: lets a pending fetch finish (bounded) so results arrive on the next frame.</summary>
        internal bool Settle()
        {
            try { task.Wait(TimeSpan.FromSeconds(15)); } catch (Exception) { }
            return task.IsCompleted;
        }

        internal static string Decode(byte[] b)
        {
            string s = Encoding.UTF8.GetString(b);
            return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
        }
    }

    public struct GizmoLine
    {
        public Vector3 from, to;
        public Color color;
        public GizmoLine(Vector3 from, Vector3 to, Color color) { this.from = from; this.to = to; this.color = color; }
    }

    /// <summary>Records what was drawn in Lines.</summary>
    public static class Gizmos
    {
        public static Color color = Color.white;
        public static List<GizmoLine> Lines = new List<GizmoLine>();
        public static void DrawLine(Vector3 from, Vector3 to) { Lines.Add(new GizmoLine(from, to, color)); }
    }

    /// <summary>The sign-in service: nobody is signed in.</summary>
    public static class Social
    {
        public static LocalUser localUser { get; } = new LocalUser();
    }

    public class LocalUser
    {
        public bool authenticated { get { return false; } }
    }
}
