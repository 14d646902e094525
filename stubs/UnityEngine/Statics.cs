// Stand-in for the Unity engine's static services: Time, Application, Screen, Input, Debug,
// PlayerPrefs (a real store in a file under Application.persistentDataPath), SystemInfo ...
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        /// <summary>
        /// Real time here is unscaledTime, which moves only when the host calls Advance, not with
        /// the wall clock.
        /// </summary>
        public static float realtimeSinceStartup => unscaledTime;
        public static float timeSinceLevelLoad => time - s_LevelLoadTime;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        /// <summary>
        /// No smoothing: this is always the last frame's deltaTime.
        /// </summary>
        public static float smoothDeltaTime => deltaTime;
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1f;
        static float s_LevelLoadTime;

        internal static void Advance(float dt)
        {
            unscaledDeltaTime = dt;
            deltaTime = dt * timeScale;
            time += deltaTime;
            unscaledTime += dt;
            frameCount++;
        }
        internal static void LevelLoaded() { s_LevelLoadTime = time; }
        internal static void Reset() { deltaTime = unscaledDeltaTime = time = unscaledTime = s_LevelLoadTime = 0; frameCount = 0; timeScale = 1f; }
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17 }
    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }
    public enum SystemLanguage { English = 10, Russian = 30, Unknown = 42 }

    public static class Application
    {
        static string s_DataPath;

        /// <summary>The folder for saved data: the setting GAME_DATA_PATH, else a folder under the system temp path.</summary>
        public static string persistentDataPath
        {
            get
            {
                if (s_DataPath == null)
                    persistentDataPath = Environment.GetEnvironmentVariable("GAME_DATA_PATH") ?? Path.Combine(Path.GetTempPath(), "casino-game-data");
                return s_DataPath;
            }
            set { s_DataPath = value; Directory.CreateDirectory(value); PlayerPrefs.Reload(); }
        }
        /// <summary>
        /// In Unity dataPath is the game's install data folder, separate from persistentDataPath;
        /// here both name the same folder.
        /// </summary>
        public static string dataPath => persistentDataPath;
        public static string streamingAssetsPath => Path.Combine(persistentDataPath, "StreamingAssets");
        public static string temporaryCachePath => Path.Combine(persistentDataPath, "Cache");

        /// <summary>Set by the host: whether the device has a connection.</summary>
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        /// <summary>
        /// The platform defaults to Android and is settable, while Unity reports the device it runs
        /// on.
        /// </summary>
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
        public static bool isEditor => false;
        public static bool isMobilePlatform => platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer;
        public static bool isPlaying => true;
        public static string version { get; set; } = "1.0";
        public static string productName { get; set; } = "Casino";
        public static string identifier { get; set; } = "com.casino.game";
        public static string companyName { get; set; } = "Casino";
        /// <summary>
        /// Always English here, whatever the host's language.
        /// </summary>
        public static SystemLanguage systemLanguage => SystemLanguage.English;
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }

        /// <summary>True once the project asked to quit.</summary>
        public static bool HasQuit { get; set; }
        public static readonly List<string> OpenedUrls = new List<string>();

        /// <summary>
        /// The process keeps running after Quit; only HasQuit and the OnApplicationQuit broadcast
        /// mark it.
        /// </summary>
        public static void Quit() { HasQuit = true; Debug.Log("Application.Quit"); EngineLoop.Broadcast("OnApplicationQuit"); }
        public static void OpenURL(string url) { OpenedUrls.Add(url); Debug.Log("Application.OpenURL " + url); }
        public static void CancelQuit() { }
    }

    public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }
    public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5, Landscape = 3 }

    public struct Resolution { public int width, height, refreshRate; }

    public static class Screen
    {
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
        /// <summary>
        /// A fixed 320, whatever the display.
        /// </summary>
        public static float dpi => 320f;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        public static bool fullScreen { get; set; } = true;
        public static bool autorotateToPortrait { get; set; }
        public static bool autorotateToPortraitUpsideDown { get; set; }
        public static bool autorotateToLandscapeLeft { get; set; }
        public static bool autorotateToLandscapeRight { get; set; }
        /// <summary>
        /// The refresh rate is always 60 here.
        /// </summary>
        public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60 };
        public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; }
        public static int antiAliasing { get; set; }
    }

    public enum KeyCode { None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, A = 97, C = 99, L = 108, Menu = 319, Mouse0 = 323 }
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public Vector2 deltaPosition;
        public TouchPhase phase;
        public int tapCount;
    }

    /// <summary>Input as the host sets it: keys down this frame, held keys, touches and the mouse.</summary>
    public static class Input
    {
        public static readonly HashSet<KeyCode> KeysDown = new HashSet<KeyCode>();
        public static readonly HashSet<KeyCode> KeysHeld = new HashSet<KeyCode>();
        public static readonly HashSet<KeyCode> KeysUp = new HashSet<KeyCode>();
        public static readonly List<Touch> Touches = new List<Touch>();
        public static readonly HashSet<int> MouseButtons = new HashSet<int>();
        public static readonly HashSet<int> MouseButtonsDown = new HashSet<int>();
        public static readonly HashSet<int> MouseButtonsUp = new HashSet<int>();
        public static Vector3 mousePosition { get; set; }
        public static bool multiTouchEnabled { get; set; }
        public static int touchCount => Touches.Count;
        public static Touch GetTouch(int index) => Touches[index];
        public static bool GetKeyDown(KeyCode key) => KeysDown.Contains(key);
        public static bool GetKeyUp(KeyCode key) => KeysUp.Contains(key);
        public static bool GetKey(KeyCode key) => KeysHeld.Contains(key) || KeysDown.Contains(key);
        public static bool GetMouseButton(int b) => MouseButtons.Contains(b);
        public static bool GetMouseButtonDown(int b) => MouseButtonsDown.Contains(b);
        public static bool GetMouseButtonUp(int b) => MouseButtonsUp.Contains(b);
        /// <summary>
        /// Always 0, even for an axis Unity does not define, where Unity throws an
        /// ArgumentException.
        /// </summary>
        public static float GetAxis(string axis) => 0f;
        public static bool anyKeyDown => KeysDown.Count > 0;
        /// <summary>Clears what lasts one frame (keys down/up, button presses).</summary>
        public static void EndFrame() { KeysDown.Clear(); KeysUp.Clear(); MouseButtonsDown.Clear(); MouseButtonsUp.Clear(); }
    }

    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Debug
    {
        /// <summary>Where log lines go; the host sets it. Default: the console.</summary>
        public static Action<LogType, string> Sink = (t, m) => Console.WriteLine((t == LogType.Log ? "" : t + ": ") + m);
        public static readonly List<string> Lines = new List<string>();
        public static bool isDebugBuild => true;

        static void Write(LogType t, object m) { string s = m?.ToString() ?? "Null"; Lines.Add(s); Sink?.Invoke(t, s); }
        public static void Log(object message) { Write(LogType.Log, message); }
        public static void Log(object message, Object context) { Write(LogType.Log, message); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        public static void LogWarning(object message, Object context) { Write(LogType.Warning, message); }
        public static void LogError(object message) { Write(LogType.Error, message); }
        public static void LogError(object message, Object context) { Write(LogType.Error, message); }
        public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args)); }
        public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, string.Format(format, args)); }
        public static void LogException(Exception e) { Write(LogType.Exception, e); }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
    }

    /// <summary>A real key-value store, saved as JSON to a file under Application.persistentDataPath.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> s_Values;
        static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.json");

        static Dictionary<string, object> Values
        {
            get
            {
                if (s_Values == null) Reload();
                return s_Values;
            }
        }

        internal static void Reload()
        {
            s_Values = new Dictionary<string, object>();
            string path = FilePath;
            if (!File.Exists(path)) return;
            var raw = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(path));
            foreach (var kv in raw)
                s_Values[kv.Key] = kv.Value is long l ? (object)(int)l : kv.Value is double d ? (object)(float)d : kv.Value?.ToString() ?? "";
        }

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteKey(string key) { Values.Remove(key); }
        public static void DeleteAll() { Values.Clear(); }
        /// <summary>
        /// Changes stay in memory until Save writes the file; Unity also writes them when the
        /// application quits, which Quit here does not.
        /// </summary>
        public static void SetInt(string key, int value) { Values[key] = value; }
        public static void SetFloat(string key, float value) { Values[key] = value; }
        public static void SetString(string key, string value) { Values[key] = value ?? ""; }
        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key) => GetFloat(key, 0f);
        public static float GetFloat(string key, float defaultValue) => Values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        public static void Save() { File.WriteAllText(FilePath, Newtonsoft.Json.JsonConvert.SerializeObject(Values)); }
    }

    public enum DeviceType { Unknown = 0, Handheld = 1, Console = 2, Desktop = 3 }

    public static class SystemInfo
    {
        /// <summary>
        /// Built from the machine name, so every run on the same host shares one identifier.
        /// </summary>
        public static string deviceUniqueIdentifier => "device-" + Environment.MachineName;
        public static string deviceName => Environment.MachineName;
        public static string deviceModel => "Host";
        /// <summary>
        /// Always Handheld, as is the fixed 4096 memory size below.
        /// </summary>
        public static DeviceType deviceType => DeviceType.Handheld;
        public static string operatingSystem => Environment.OSVersion.ToString();
        public static string processorType => "CPU";
        public static int systemMemorySize => 4096;
    }

    public static class Handheld
    {
        public static int VibrateCount { get; private set; }
        /// <summary>
        /// No vibration happens; the call only counts.
        /// </summary>
        public static void Vibrate() { VibrateCount++; }
    }

    public static class Physics
    {
        /// <summary>
        /// Always false with an empty hit: nothing here has colliders to hit.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hit) { hit = default(RaycastHit); return false; }
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance) { hit = default(RaycastHit); return false; }
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public struct RaycastHit
    {
        public Collider collider { get; set; }
        public Transform transform => collider?.transform;
        public Vector3 point { get; set; }
    }
}
