// Stand-in for Unity's engine (UnityEngine): scenes, Resources, Debug, PlayerPrefs (kept in a
// file in the persistent data folder), Application, Screen, Display, SystemInfo, Input, Caching.
// Unity itself is not rebuilt.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
    }
    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        static Scene active = new Scene { name = "", buildIndex = 0 };
        static (string name, AsyncOperation op)? pendingLoad;
        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        internal static void Reset() { active = new Scene { name = "", buildIndex = 0 }; pendingLoad = null; sceneLoaded = null; }
        public static Scene GetActiveScene() { return active; }
        public static void LoadScene(string sceneName) { LoadSceneAsync(sceneName); }
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            if (!StandIns.Host.scenes.ContainsKey(sceneName))
                throw new ArgumentException("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
            var op = new AsyncOperation();
            pendingLoad = (sceneName, op);
            return op;
        }

        /// <summary>Loads the scene asked for at the end of the frame: the current scene's objects
        /// go (not DontDestroyOnLoad ones) and the scene's builder runs.</summary>
        internal static void RunPendingLoad()
        {
            if (pendingLoad == null) return;
            var (name, op) = pendingLoad.Value;
            pendingLoad = null;
            foreach (GameObject go in GameObject.roots.ToList())
                if (!go.dontDestroy) go.DestroyNow();
            active = new Scene { name = name, buildIndex = StandIns.Host.scenes.Keys.ToList().IndexOf(name) };
            Loop.levelLoadTime = Time.time;
            Debug.Log("[scene] " + name + " loaded");
            StandIns.Host.scenes[name]();
            sceneLoaded?.Invoke(active, LoadSceneMode.Single);
            op.Finish();
        }
    }
}

namespace UnityEngine
{
    public static class Resources
    {
        public static Object Load(string path)
        {
            if (StandIns.Host.resources.TryGetValue(path, out Object o)) return o;
            // A path with no registered resource gives a new placeholder GameObject in this stub,
            // unlike Unity, which returns null when nothing is found at the path.
            var go = new GameObject(path, true) { grows = true, fillDepth = 1 };
            return go;
        }
        /// <summary>
        /// This completes at once and frees nothing, unlike Unity, which unloads unreferenced
        /// assets over the following frames.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Finish(); return op; }
    }

    public static class Debug
    {
        /// <summary>Every line logged, for the host and tests to read.</summary>
        public static readonly List<string> lines = new List<string>();
        static void Write(string kind, object message)
        {
            string line = kind + message;
            lock (lines) lines.Add(line);
            Console.WriteLine(line);
        }
        public static void Log(object message) { Write("", message); }
        public static void LogError(object message) { Write("[error] ", message); }
        public static void LogException(Exception exception) { Write("[exception] ", exception); }
    }

    /// <summary>Kept in a JSON file in the persistent data folder, as Unity keeps them between runs.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values = new Dictionary<string, object>();
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        internal static void Load()
        {
            values = File.Exists(FilePath)
                ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath)) ?? new Dictionary<string, object>()
                : new Dictionary<string, object>();
        }
        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(values));
        }
        /// <summary>
        /// Every set, and every DeleteKey, writes the whole file at once, unlike Unity, which
        /// writes PlayerPrefs to disk only on Save or when the application quits.
        /// </summary>
        static void Set(string key, object value) { values[key] = value; Save(); }
        public static void SetInt(string key, int value) { Set(key, (long)value); }
        public static void SetString(string key, string value) { Set(key, value); }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue)
        {
            return values.TryGetValue(key, out object v) && v is long l ? (int)l : defaultValue;
        }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue)
        {
            return values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        }
        public static bool HasKey(string key) { return values.ContainsKey(key); }
        public static void DeleteKey(string key) { values.Remove(key); Save(); }
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        static string dataPath;
        /// <summary>Addresses opened and the quit request, recorded for the host and tests.</summary>
        public static readonly List<string> openedURLs = new List<string>();
        public static bool quitRequested { get; private set; }
        internal static void Reset(string path)
        {
            dataPath = path;
            Directory.CreateDirectory(path);
            lock (openedURLs) openedURLs.Clear();
            quitRequested = false;
        }
        /// <summary>The folder is named by the GAME_DATA_PATH environment variable.</summary>
        public static string persistentDataPath
        {
            get
            {
                // This stub reads the folder from GAME_DATA_PATH or falls back to a temporary
                // folder, unlike Unity, which uses a fixed per-platform location for the
                // application.
                if (dataPath == null)
                    dataPath = Environment.GetEnvironmentVariable("GAME_DATA_PATH") ?? Path.Combine(Path.GetTempPath(), "game-data");
                return dataPath;
            }
        }
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
        /// <summary>
        /// These are fixed strings here, unlike Unity, which reports the version and bundle
        /// identifier set in the player settings.
        /// </summary>
        public static string version { get { return "1.0"; } }
        public static string identifier { get { return "com.example.game"; } }
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static void OpenURL(string url)
        {
            lock (openedURLs) openedURLs.Add(url);
            Debug.Log("[OpenURL] " + url);
        }
        public static void Quit()
        {
            quitRequested = true;
            Debug.Log("[Quit]");
        }
    }

    public enum ScreenOrientation { Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5 }

    public static class Screen
    {
        public static int width { get; private set; } = 1080;
        public static int height { get; private set; } = 1920;
        public static bool fullScreen { get; set; }
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
        public static bool autorotateToPortrait { get; set; }
        public static bool autorotateToPortraitUpsideDown { get; set; }
        public static bool autorotateToLandscapeLeft { get; set; }
        public static bool autorotateToLandscapeRight { get; set; }
        public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
    }

    public class Display
    {
        public static Display main { get; } = new Display();
        public int systemHeight { get { return 1920; } }
    }

    /// <summary>Answers from this machine.</summary>
    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier
        {
            get
            {
                string id = File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : "";
                return id.Length > 0 ? id : Environment.MachineName;
            }
        }
        public const string unsupportedIdentifier = "n/a";
        public static string deviceModel { get { return Environment.MachineName; } }
        public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
    }

    public enum KeyCode { None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32, Mouse0 = 323 }

    /// <summary>Input that the host or a test sets; nothing is read from a device.</summary>
    public static class Input
    {
        public static readonly HashSet<int> buttonsDown = new HashSet<int>();
        public static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        public static bool GetMouseButtonDown(int button) { return buttonsDown.Contains(button); }
        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
        /// <summary>
        /// This is always false in this stub. Unity reports the named virtual button, and throws an
        /// ArgumentException when that button is not set up in the input settings.
        /// </summary>
        public static bool GetButtonDown(string buttonName) { return false; }
        public static Vector2 mouseScrollDelta { get; set; }
    }

    public static class Caching
    {
        /// <summary>
        /// This returns true without clearing anything.
        /// </summary>
        public static bool ClearCache() { return true; }
    }
}
