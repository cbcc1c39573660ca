// Stand-in for the Unity engine: Time, Debug, Application, Screen, SystemInfo, QualitySettings,
// PlayerPrefs (kept in a file), Input (fed by the start program) and scene loading.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        static readonly Stopwatch s_clock = Stopwatch.StartNew();
        static double s_lastReal;
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        /// <summary>
        /// Unity smooths this value over recent frames; here it is the last deltaTime as it is.
        /// </summary>
        public static float smoothDeltaTime { get { return deltaTime; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }
        public static float realtimeSinceStartup { get { return (float)s_clock.Elapsed.TotalSeconds; } }

        internal static void BeginFrame()
        {
            double now = s_clock.Elapsed.TotalSeconds;
            float dt = (float)Math.Min(now - s_lastReal, 0.25);
            s_lastReal = now;
            if (frameCount == 0) dt = 0f;
            unscaledDeltaTime = dt;
            unscaledTime += dt;
            deltaTime = dt * timeScale;
            time += deltaTime;
            frameCount++;
        }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        public static void Log(object message) { Write(LogType.Log, message); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        public static void LogError(object message) { Write(LogType.Error, message); }
        public static void LogException(Exception exception) { Write(LogType.Exception, exception); }

        static readonly object s_lock = new object();
        static void Write(LogType type, object message)
        {
            string text = (type == LogType.Log ? "" : type + ": ") + (message ?? "Null");
            lock (s_lock) Console.WriteLine(text);
            Application.RaiseLog(message?.ToString() ?? "Null", type == LogType.Exception ? message?.ToString() : "", type);
        }
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        static string s_dataPath;
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        internal static void RaiseLog(string condition, string stack, LogType type) { logMessageReceived?.Invoke(condition, stack, type); }

        public static RuntimePlatform platform { get; set; } = RuntimePlatform.WindowsPlayer;
        /// <summary>
        /// A fixed string, where Unity reports the version of the engine that is running.
        /// </summary>
        public static string unityVersion { get { return "4.6.0f3"; } }
        public static int targetFrameRate { get { return EngineLoop.TargetFrameRate; } set { EngineLoop.TargetFrameRate = value; } }
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        // The player's data folder: <root>/Game_Data, where <root> holds the Data folder
        // (found upward from the working folder, or set by GAME_ROOT).
        public static string dataPath
        {
            // Unity's dataPath is read-only and fixed by the player; here it can be set, and is
            // otherwise found once and kept. With the root /games/x it is /games/x/Game_Data, and
            // persistentDataPath becomes /games/x/Data/persistent rather than a per-user folder.
            get { return s_dataPath ?? (s_dataPath = FindRoot() + "/Game_Data"); }
            set { s_dataPath = value; }
        }
        public static string streamingAssetsPath { get { return dataPath + "/StreamingAssets"; } }
        public static string persistentDataPath { get { return Path.GetFullPath(Path.Combine(dataPath, "../Data/persistent")).Replace('\\', '/'); } }

        static string FindRoot()
        {
            string env = Environment.GetEnvironmentVariable("GAME_ROOT");
            if (!string.IsNullOrEmpty(env)) return Path.GetFullPath(env).TrimEnd('/');
            foreach (string start in new[] { Environment.CurrentDirectory, AppContext.BaseDirectory })
                for (var d = new DirectoryInfo(start); d != null; d = d.Parent)
                    if (Directory.Exists(Path.Combine(d.FullName, "Data", "Resources"))) return d.FullName.Replace('\\', '/');
            return Environment.CurrentDirectory.Replace('\\', '/');
        }

        public static void Quit() { EngineLoop.QuitRequested = true; }
        public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }
        // Nothing is rendered, so there is no picture to save.
        public static void CaptureScreenshot(string filename) { Debug.Log("CaptureScreenshot " + filename); }

        // Scenes: the stand-in has no scene files; loading a level drops the objects not kept by
        // DontDestroyOnLoad and names the new level. Engine scenes are not written.
        public static string loadedLevelName { get; private set; } = "";
        static readonly List<(AsyncOperation op, string name)> s_pending = new List<(AsyncOperation, string)>();
        public static void LoadLevel(string name) { GameObject.UnloadScene(); loadedLevelName = name; }
        public static AsyncOperation LoadLevelAsync(string name)
        {
            var op = new AsyncOperation();
            s_pending.Add((op, name));
            return op;
        }
        internal static void FinishSceneLoads()
        {
            foreach (var p in s_pending.ToArray())
            {
                // Loaded but not activated until the game allows it.
                p.op.m_loaded = true;
                if (!p.op.allowSceneActivation) continue;
                s_pending.Remove(p);
                LoadLevel(p.name);
                p.op.isDone = true;
            }
        }
    }

    public static class Screen
    {
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
    }

    public static class SystemInfo
    {
        public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes >> 20); } }
        public static string processorType { get { return System.Runtime.InteropServices.RuntimeInformation.ProcessArchitecture.ToString(); } }
        public static int processorCount { get { return Environment.ProcessorCount; } }
        public static string operatingSystem { get { return System.Runtime.InteropServices.RuntimeInformation.OSDescription; } }
        public static int graphicsMemorySize { get { return 0; } }
        public static string graphicsDeviceName { get { return "none"; } }
        public static int graphicsDeviceID { get { return 0; } }
        public static string deviceName { get { return Environment.MachineName; } }
        public static string deviceModel { get { return "PC"; } }
        /// <summary>
        /// Unity derives this from the hardware; here it is the machine name, so machines with the
        /// same name share it.
        /// </summary>
        public static string deviceUniqueIdentifier { get { return Environment.MachineName; } }
    }

    public enum AnisotropicFiltering { Disable, Enable, ForceEnable }
    public enum BlendWeights { OneBone = 1, TwoBones = 2, FourBones = 4 }
    public static class QualitySettings
    {
        public static AnisotropicFiltering anisotropicFiltering { get; set; }
        public static BlendWeights blendWeights { get; set; } = BlendWeights.FourBones;
    }

    // Kept as "key<TAB>value" lines in <persistentDataPath>/playerprefs.txt.
    public static class PlayerPrefs
    {
        static Dictionary<string, string> s_values;
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.txt"); } }
        static Dictionary<string, string> Values
        {
            get
            {
                if (s_values != null) return s_values;
                s_values = new Dictionary<string, string>();
                if (File.Exists(FilePath))
                    foreach (string line in File.ReadAllLines(FilePath))
                    {
                        int tab = line.IndexOf('\t');
                        if (tab > 0) s_values[Unescape(line.Substring(0, tab))] = Unescape(line.Substring(tab + 1));
                    }
                return s_values;
            }
        }
        static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n"); }
        static string Unescape(string s) { return s.Replace("\\n", "\n").Replace("\\t", "\t").Replace("\\\\", "\\"); }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { return Values.TryGetValue(key, out string v) ? v : defaultValue; }
        /// <summary>
        /// Unity keeps changes in memory until Save or quitting; here each SetString, DeleteKey and
        /// DeleteAll writes the whole file at once.
        /// </summary>
        public static void SetString(string key, string value) { Values[key] = value ?? ""; Save(); }
        public static void DeleteKey(string key) { Values.Remove(key); Save(); }
        public static void DeleteAll() { Values.Clear(); Save(); }
        public static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllLines(FilePath, Values.Select(kv => Escape(kv.Key) + "\t" + Escape(kv.Value)));
        }
    }
}

namespace UnityEngine
{
    static class RuntimeSetup
    {
        // The engine's runtime (Mono) offers the legacy code pages such as GB2312.
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Init() { System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance); }
    }
}
