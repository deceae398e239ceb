// Stand-in for the Unity engine's Application (scenes registered by the host), AsyncOperation, Resources
// (prefabs registered by the host, else files under <output>/Resources), PlayerPrefs (a file under
// persistentDataPath), AssetBundle/WWW (plain local forms), Debug (stderr), Screen and QualitySettings.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class Application
    {
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();

        public static void RegisterScene(string name, Action build) { scenes[name] = build; }
        internal static Action SceneBuilder(string name) { Action b; return scenes.TryGetValue(name, out b) ? b : null; }

        // Inside a frame the switch happens at the end of it; outside PlayerLoop.Step it happens at once.
        public static void LoadLevel(string name)
        {
            if (World.inStep) World.pendingLevel = name;
            else World.LoadSceneNow(name);
        }
        public static AsyncOperation LoadLevelAsync(string levelName)
        {
            AsyncOperation op = new AsyncOperation { level = levelName, startFrame = Time.frameCount };
            World.asyncOps.Add(op);
            return op;
        }
        public static string loadedLevelName { get; internal set; } = "";

        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("GAME_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path)) path = Path.Combine(Path.GetTempPath(), "minegame");
                Directory.CreateDirectory(path);
                return path;
            }
        }
        public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }
        /// <summary>
        /// Unity's is read-only and reports the device; here it can be set, and it starts as
        /// reachable over a local network.
        /// </summary>
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        /// <summary>
        /// Always true, where Unity's is false in the editor outside Play mode.
        /// </summary>
        public static bool isPlaying { get { return true; } }
        /// <summary>
        /// Always Android, where Unity reports the platform the player runs on.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static int targetFrameRate { get; set; } = -1;

        public static bool quitRequested;
        public static string lastOpenedURL;
        /// <summary>
        /// Only sets quitRequested; Unity's Quit ends the player.
        /// </summary>
        public static void Quit() { quitRequested = true; }
        /// <summary>
        /// Only logs and records the URL; unlike Unity, nothing is opened.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); lastOpenedURL = url; }

        internal static void Reset()
        {
            scenes.Clear();
            loadedLevelName = "";
            quitRequested = false;
            lastOpenedURL = null;
            internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            targetFrameRate = -1;
        }
    }

    // progress is 0 in the frame it was made, 0.9 from the next frame on; with allowSceneActivation the
    // scene switches at the end of that frame and isDone/progress 1 follow.
    public class AsyncOperation : YieldInstruction
    {
        internal string level;
        internal int startFrame;
        public bool allowSceneActivation { get; set; } = true;
        public float progress { get; internal set; }
        public bool isDone { get; internal set; }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Func<GameObject>> prefabs = new Dictionary<string, Func<GameObject>>();
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        public static void RegisterPrefab(string path, Func<GameObject> build) { prefabs[path] = build; loaded.Remove(path); }

        // A registered prefab is built once and kept as an asset: outside the scene, never awoken.
        public static Object Load(string path)
        {
            Object o;
            if (loaded.TryGetValue(path, out o) && o.alive) return o;
            Func<GameObject> build;
            if (prefabs.TryGetValue(path, out build))
            {
                World.suspend++;
                World.assetBuild++;
                try { o = build(); }
                finally { World.suspend--; World.assetBuild--; }
            }
            else o = LoadFile(path);
            if (o is null) return null;
            loaded[path] = o;
            return o;
        }

        static Object LoadFile(string path)
        {
            string basePath = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            string fileName = Path.GetFileName(path);
            // Only these extensions give a TextAsset; Unity also imports other text files, such as
            // .xml, .html and .yaml.
            foreach (string ext in new[] { ".txt", ".bytes", ".csv", ".json" })
                if (File.Exists(basePath + ext)) return new TextAsset(fileName, File.ReadAllBytes(basePath + ext));
            foreach (string ext in new[] { ".wav", ".mp3", ".ogg" })
                if (File.Exists(basePath + ext)) return new AudioClip(fileName);
            foreach (string ext in new[] { ".png", ".jpg" })
                if (File.Exists(basePath + ext)) return new Texture2D(0, 0) { name = fileName };
            return null;
        }

        internal static void Reset()
        {
            foreach (Object o in loaded.Values) o.alive = false;
            loaded.Clear();
            prefabs.Clear();
        }
    }

    // Kept in memory, written to <persistentDataPath>/PlayerPrefs.txt on Save() and at the end of each frame
    // that changed something.
    public static class PlayerPrefs
    {
        static Dictionary<string, object> data;
        static string file;
        static bool dirty;

        static Dictionary<string, object> Data
        {
            get
            {
                if (data != null) return data;
                data = new Dictionary<string, object>();
                file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");
                if (File.Exists(file))
                    foreach (string line in File.ReadAllLines(file, Encoding.UTF8))
                    {
                        string[] p = line.Split('\t');
                        if (p.Length != 3) continue;
                        string key = Unescape(p[1]), v = Unescape(p[2]);
                        if (p[0] == "i") data[key] = int.Parse(v, CultureInfo.InvariantCulture);
                        else data[key] = v;
                    }
                return data;
            }
        }

        public static int GetInt(string key, int defaultValue = 0) { object v; return Data.TryGetValue(key, out v) && v is int ? (int)v : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { object v; return Data.TryGetValue(key, out v) && v is string ? (string)v : defaultValue; }
        public static void SetInt(string key, int value) { Data[key] = value; dirty = true; }
        public static void SetString(string key, string value) { Data[key] = value ?? ""; dirty = true; }
        public static void Save() { dirty = true; Flush(); }

        internal static void Flush()
        {
            if (!dirty || data == null) return;
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, object> kv in data)
            {
                string type = kv.Value is int ? "i" : "s";
                string v = Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
                sb.Append(type).Append('\t').Append(Escape(kv.Key)).Append('\t').Append(Escape(v)).Append('\n');
            }
            File.WriteAllText(file, sb.ToString(), Encoding.UTF8);
            dirty = false;
        }
        internal static void Drop() { data = null; dirty = false; }

        static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }
        static string Unescape(string s)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] != '\\' || i + 1 == s.Length) { sb.Append(s[i]); continue; }
                char c = s[++i];
                sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
            }
            return sb.ToString();
        }
    }

    // A "bundle" is just the bytes: its main asset is a TextAsset holding them.
    public sealed class AssetBundle : Object
    {
        public Object mainAsset { get; private set; }
        public static AssetBundle LoadFromMemory(byte[] binary)
        {
            if (binary == null) return null;
            return new AssetBundle { mainAsset = new TextAsset("", binary) };
        }
        public void Unload(bool unloadAllLoadedObjects) { if (unloadAllLoadedObjects && !(mainAsset is null)) mainAsset.alive = false; }
    }

    // No network: a request is done at once with an error.
    public class WWW : IDisposable
    {
        public WWW(string url) { }
        public bool isDone { get { return true; } }
        public string error { get { return "Cannot connect to destination host"; } }
        public string text { get { return ""; } }
        public void Dispose() { }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.Error.WriteLine(message); }
        /// <summary>
        /// The context object is dropped; Unity uses it to link the message to that object.
        /// </summary>
        public static void Log(object message, Object context) { Log(message); }
        public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + message); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogException(Exception exception) { Console.Error.WriteLine("Exception: " + exception); }
    }

    public static class Screen
    {
        public static int width { get; set; } = 720;
        public static int height { get; set; } = 1280;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        /// <summary>
        /// Takes effect at once and ignores fullscreen; Unity applies a resolution change at the
        /// end of the frame.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen) { Screen.width = width; Screen.height = height; }
        internal static void Reset() { width = 720; height = 1280; sleepTimeout = SleepTimeout.SystemSetting; }
    }

    public sealed class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class QualitySettings
    {
        /// <summary>
        /// Only stored; nothing here waits for vertical sync.
        /// </summary>
        public static int vSyncCount { get; set; } = 1;
    }
}
