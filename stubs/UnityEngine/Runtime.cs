// Stand-in for the Unity engine: Time, Debug, Application, PlayerPrefs, Screen, Input and SystemInfo.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        /// <summary>
        /// Returns deltaTime unchanged, while Unity averages recent frame times.
        /// </summary>
        public static float smoothDeltaTime => deltaTime;
        public static float realtimeSinceStartup { get; internal set; }   // counts frames, unscaled, so runs are repeatable
        public static float unscaledTime => realtimeSinceStartup;
        public static float timeSinceLevelLoad { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float timeScale { get; set; } = 1;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        /// <summary>
        /// Always equals time here, while Unity reports the time at which the latest FixedUpdate
        /// started.
        /// </summary>
        public static float fixedTime => time;
        public static float maximumDeltaTime { get; set; } = 0.3333f;
    }

    public static class Debug
    {
        /// <summary>
        /// Always true here, while Unity answers true only in the editor and in development builds.
        /// </summary>
        public static bool isDebugBuild => true;
        static void Write(string level, object message) => Console.WriteLine("[" + level + "] " + message);
        public static void Log(object message) => Write("Log", message);
        /// <summary>
        /// The context object is dropped in all these overloads, while Unity uses it to point at
        /// the object in the editor.
        /// </summary>
        public static void Log(object message, Object context) => Write("Log", message);
        public static void LogWarning(object message) => Write("Warning", message);
        public static void LogWarning(object message, Object context) => Write("Warning", message);
        public static void LogError(object message) => Write("Error", message);
        public static void LogError(object message, Object context) => Write("Error", message);
        public static void LogException(Exception e) => Write("Exception", e);
        public static void LogException(Exception e, Object context) => Write("Exception", e);
        public static void LogFormat(string format, params object[] args) => Write("Log", string.Format(format, args));
        public static void LogErrorFormat(string format, params object[] args) => Write("Error", string.Format(format, args));
        public static void LogWarningFormat(string format, params object[] args) => Write("Warning", string.Format(format, args));
        /// <summary>
        /// The Draw methods draw nothing here, while Unity draws the lines in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        /// <summary>
        /// Does nothing here, while Unity pauses the editor.
        /// </summary>
        public static void Break() { }
    }

    public static class Application
    {
        static string streaming, persistent;
        static readonly List<string> levels = new List<string>();

        /// <summary>The StreamingAssets folder: ./StreamingAssets under the working directory unless the start or a test sets it.</summary>
        public static string streamingAssetsPath
        {
            get => streaming ?? Path.Combine(Directory.GetCurrentDirectory(), "StreamingAssets");
            set => streaming = value;
        }
        /// <summary>A writable folder kept between runs (PlayerPrefs and the game's own files).</summary>
        public static string persistentDataPath
        {
            get
            {
                // The folder name is fixed here and the setter exists only in this stub, while
                // Unity builds the path from the company and product names and lets nothing set
                // it.
                if (persistent == null)
                    persistent = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "GameClient");
                Directory.CreateDirectory(persistent);
                return persistent;
            }
            set => persistent = value;
        }
        public static string dataPath => Directory.GetCurrentDirectory();
        public static string temporaryCachePath { get { var p = Path.Combine(Path.GetTempPath(), "GameClient"); Directory.CreateDirectory(p); return p; } }
        public static bool isPlaying => true;
        public static bool isEditor => false;
        public static bool isMobilePlatform => false;
        public static bool isLoadingLevel => EngineLoop.pendingLevel != null;
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }
        public static string version => "1.0";
        public static string unityVersion => "4.6.0";
        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;
        /// <summary>
        /// A fixed answer here, while Unity reports the operating system's language.
        /// </summary>
        public static SystemLanguage systemLanguage => SystemLanguage.Chinese;
        public static string loadedLevelName { get; private set; } = "";
        /// <summary>
        /// The index is the place in the order in which levels were first loaded, not the Build
        /// Settings index that Unity gives, so LoadLevel(int) can only reach a level that was
        /// already loaded by name.
        /// </summary>
        public static int loadedLevel => levels.IndexOf(loadedLevelName);
        public static int levelCount => levels.Count;
        /// <summary>Set once Application.Quit was called; the start stops its frames then.</summary>
        public static bool quitRequested { get; private set; }

        // The level changes at the end of the frame, as in Unity.
        public static void LoadLevel(string name) { EngineLoop.pendingLevel = name; EngineLoop.pendingAdditive = false; EngineLoop.pendingLevelOp = null; }
        public static void LoadLevel(int index) => LoadLevel(levels[index]);
        public static void LoadLevelAdditive(string name) { EngineLoop.pendingLevel = name; EngineLoop.pendingAdditive = true; EngineLoop.pendingLevelOp = null; }
        public static AsyncOperation LoadLevelAsync(string name)
        {
            LoadLevel(name);
            return EngineLoop.pendingLevelOp = new AsyncOperation();
        }
        public static AsyncOperation LoadLevelAdditiveAsync(string name)
        {
            LoadLevelAdditive(name);
            return EngineLoop.pendingLevelOp = new AsyncOperation();
        }
        internal static void SetLoadedLevel(string name, bool additive)
        {
            // The list grows only as levels load, so levelCount counts the levels loaded so far
            // rather than all the levels in the build.
            if (!levels.Contains(name)) levels.Add(name);
            if (!additive) { loadedLevelName = name; Time.timeSinceLevelLoad = 0; }
        }
        public static void Quit()
        {
            if (quitRequested) return;
            quitRequested = true;
            EngineLoop.SendToAll("OnApplicationQuit");
        }
        /// <summary>
        /// Only writes a log line here, while Unity opens the address in the browser.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("OpenURL " + url);
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");

        static Dictionary<string, string> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, string>();
                if (File.Exists(FilePath))
                    foreach (var line in File.ReadAllLines(FilePath))
                    {
                        int tab = line.IndexOf('\t');
                        if (tab > 0) values[Unescape(line.Substring(0, tab))] = Unescape(line.Substring(tab + 1));
                    }
                return values;
            }
        }
        static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        static string Unescape(string s)
        {
            var b = new System.Text.StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] != '\\' || i + 1 == s.Length) { b.Append(s[i]); continue; }
                char n = s[++i];
                b.Append(n == 't' ? '\t' : n == 'n' ? '\n' : n == 'r' ? '\r' : n);
            }
            return b.ToString();
        }

        /// <summary>
        /// Each Set and Delete rewrites the whole tab-separated file at once, while Unity holds
        /// changes until Save or quit.
        /// </summary>
        public static void SetString(string key, string value) { Values[key] = value ?? ""; Save(); }
        public static void SetInt(string key, int value) => SetString(key, value.ToString());
        public static void SetFloat(string key, float value) => SetString(key, value.ToString("R", System.Globalization.CultureInfo.InvariantCulture));
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => Values.TryGetValue(key, out var v) ? v : defaultValue;
        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => Values.TryGetValue(key, out var v) && int.TryParse(v, out int i) ? i : defaultValue;
        public static float GetFloat(string key) => GetFloat(key, 0);
        public static float GetFloat(string key, float defaultValue) =>
            Values.TryGetValue(key, out var v) && float.TryParse(v, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float f) ? f : defaultValue;
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteKey(string key) { Values.Remove(key); Save(); }
        public static void DeleteAll() { Values.Clear(); Save(); }
        public static void Save() => File.WriteAllLines(FilePath, Values.Select(p => Escape(p.Key) + "\t" + Escape(p.Value)).ToArray());
    }

    public class Display
    {
        public static Display main { get; } = new Display();
        public int renderingWidth => Screen.width;
        public int renderingHeight => Screen.height;
    }

    public static class Screen
    {
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
        public static float dpi => 96;
        public static bool fullScreen { get; set; }
        public static int sleepTimeout { get; set; }
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
    }

    /// <summary>A GUI input event; the stand-in raises none.</summary>
    public class Event { }

    /// <summary>The device's keys and touches; the start feeds the keys (PressKey, HoldKey) and each frame ends their one-frame states.
    /// The axes and buttons answer from the keys as Unity's default input settings map them.</summary>
    public static class Input
    {
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>(), held = new HashSet<KeyCode>(), up = new HashSet<KeyCode>(), kept = new HashSet<KeyCode>();
        // Unity's default input settings: an axis's negative and positive keys, a button's keys
        static readonly Dictionary<string, KeyCode[]> negative = new Dictionary<string, KeyCode[]> { { "Horizontal", new[] { KeyCode.LeftArrow, KeyCode.A } } },
            positive = new Dictionary<string, KeyCode[]> { { "Horizontal", new[] { KeyCode.RightArrow, KeyCode.D } }, { "Jump", new[] { KeyCode.Space } } };
        public static Vector3 mousePosition { get; set; }
        public static bool multiTouchEnabled { get; set; }
        public static bool anyKey => held.Count > 0;
        public static bool anyKeyDown => down.Count > 0;
        public static int touchCount => 0;
        public static Touch[] touches => new Touch[0];
        public static Touch GetTouch(int index) => throw new ArgumentOutOfRangeException(nameof(index));

        /// <summary>The key goes down for the next frame and up after it.</summary>
        public static void PressKey(KeyCode key) { down.Add(key); held.Add(key); }
        /// <summary>The key goes down for the next frame and stays held until it is let go (false), then goes up.</summary>
        public static void HoldKey(KeyCode key, bool hold)
        {
            if (hold) { PressKey(key); kept.Add(key); }
            else if (kept.Remove(key)) { held.Remove(key); up.Add(key); }
        }

        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);
        public static bool GetButtonDown(string name) => Keys(positive, name).Any(GetKeyDown);
        public static bool GetButton(string name) => Keys(positive, name).Any(GetKey);
        public static bool GetButtonUp(string name) => Keys(positive, name).Any(GetKeyUp);
        /// <summary>
        /// No smoothing toward the keys here, so it jumps straight between -1, 0 and 1, while Unity
        /// eases the value by the axis's sensitivity and gravity.
        /// </summary>
        public static float GetAxis(string name) => GetAxisRaw(name);
        public static float GetAxisRaw(string name) => (Keys(positive, name).Any(GetKey) ? 1 : 0) - (Keys(negative, name).Any(GetKey) ? 1 : 0);
        /// <summary>
        /// Only Horizontal and Jump are mapped, so Vertical and every other name give false or 0
        /// here, while Unity has Vertical by default and throws for a name it does not know.
        /// </summary>
        static KeyCode[] Keys(Dictionary<string, KeyCode[]> map, string name) => map.TryGetValue(name, out var keys) ? keys : new KeyCode[0];
        /// <summary>
        /// The mouse buttons are always up here.
        /// </summary>
        public static bool GetMouseButton(int button) => false;
        public static bool GetMouseButtonDown(int button) => false;
        public static bool GetMouseButtonUp(int button) => false;

        internal static void EndFrame()
        {
            up.Clear();
            foreach (var k in down.Where(k => !kept.Contains(k))) { held.Remove(k); up.Add(k); }
            down.Clear();
        }
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
        public int tapCount { get; set; }
    }

    public static class SystemInfo
    {
        /// <summary>
        /// Returns the machine name here, while Unity gives an identifier computed for the device.
        /// </summary>
        public static string deviceUniqueIdentifier => Environment.MachineName;
        public static string deviceModel => "PC";
        public static string deviceName => Environment.MachineName;
        public static string operatingSystem => Environment.OSVersion.ToString();
        /// <summary>
        /// Fixed figures here, not read from the machine as Unity does.
        /// </summary>
        public static int systemMemorySize => 4096;
        public static int graphicsMemorySize => 512;
        public static string graphicsDeviceName => "none";
        public static int processorCount => Environment.ProcessorCount;
        public static bool supportsRenderTextures => true;
        public static bool supportsImageEffects => true;
        public static int graphicsShaderLevel => 30;
        public static bool SupportsRenderTextureFormat(RenderTextureFormat format) => true;
    }
}
