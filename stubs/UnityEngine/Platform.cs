// Stand-in for Unity: Application, Screen, Time, Debug, PlayerPrefs, SystemInfo, Input and SceneManager of a simulated
// device; the settings they read are listed at the top of Engine.cs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Reset methods fill each class from the driver's settings, Time.Advance moves every clock by
    /// one step with deltaTime scaled by timeScale, and Screen.ApplyTurn swaps width and height
    /// when the requested orientation disagrees with them.
    /// </summary>
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }
    public enum ScreenOrientation { Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5 }

    public static class Application
    {
        public static string version { get; private set; }
        public static RuntimePlatform platform { get; private set; }
        public static string persistentDataPath { get; private set; }
        public static bool runInBackground { get; set; }
        public static int targetFrameRate { get; set; } = -1;
        internal static void Reset(string dataPath, string appVersion, RuntimePlatform runtime)
        {
            persistentDataPath = dataPath; version = appVersion; platform = runtime;
            Directory.CreateDirectory(dataPath);
        }
        /// <summary>
        /// Nothing is opened: the URL is only recorded and logged, where Unity hands it to the
        /// system browser.
        /// </summary>
        public static void OpenURL(string url) { Engine.OpenedURLs.Add(url); Debug.Log("OpenURL: " + url); }
        /// <summary>
        /// Quit only sets a flag and logs; the process goes on until the driver reads the flag,
        /// while a Unity player would exit.
        /// </summary>
        public static void Quit() { Engine.QuitRequested = true; Debug.Log("Application.Quit"); }
    }

    public struct Resolution
    {
        public int width, height;
        public override string ToString() => width + " x " + height;
    }

    /// <summary>A phone screen: setting a landscape or portrait orientation turns it (swaps width and height) at the end
    /// of the frame, as a device does.</summary>
    public static class Screen
    {
        static ScreenOrientation requested;
        public static int width { get; private set; }
        public static int height { get; private set; }
        public static bool fullScreen { get; set; } = true;
        public static ScreenOrientation orientation { get => requested; set => requested = value; }
        public static Resolution currentResolution => new Resolution { width = width, height = height };
        public static Resolution[] resolutions => new[] { currentResolution };
        public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
        internal static void Reset(string size)
        {
            var parts = size.Split('x');
            width = int.Parse(parts[0]); height = int.Parse(parts[1]);
            requested = width > height ? ScreenOrientation.LandscapeLeft : ScreenOrientation.Portrait;
        }
        internal static void ApplyTurn()
        {
            bool landscape = requested == ScreenOrientation.LandscapeLeft || requested == ScreenOrientation.LandscapeRight;
            bool portrait = requested == ScreenOrientation.Portrait || requested == ScreenOrientation.PortraitUpsideDown;
            if ((landscape && width < height) || (portrait && width > height)) { (width, height) = (height, width); Debug.Log("Screen turned to " + width + "x" + height); }
        }
    }

    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }
        internal static void Reset() { time = deltaTime = unscaledTime = unscaledDeltaTime = 0; timeScale = 1; frameCount = 0; }
        internal static void Advance(float step)
        {
            frameCount++;
            unscaledDeltaTime = step; unscaledTime += step;
            deltaTime = step * timeScale; time += deltaTime;
        }
    }

    public static class Debug
    {
        /// <summary>
        /// Always true here; in Unity it is true only in the editor and in development builds.
        /// </summary>
        public static bool isDebugBuild => true;
        static void Write(string line) { lock (Engine.Logs) Engine.Logs.Add(line); Console.WriteLine(line); }
        public static void Log(object message) => Write(message?.ToString() ?? "Null");
        public static void LogError(object message) => Write("Error: " + message);
        public static void LogException(Exception e) => Write("Exception: " + e);
    }

    /// <summary>Kept in PlayerPrefs.json in Application.persistentDataPath, written on every change.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, JsonElement> values = new Dictionary<string, JsonElement>();
        static string File => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
        internal static void Load() =>
            values = System.IO.File.Exists(File) ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(System.IO.File.ReadAllText(File)) : new Dictionary<string, JsonElement>();
        static void Set(string key, object value) { values[key] = JsonSerializer.SerializeToElement(value); Save(); }
        public static void Save() => System.IO.File.WriteAllText(File, JsonSerializer.Serialize(values));
        public static bool HasKey(string key) => values.ContainsKey(key);
        public static void DeleteAll() { values.Clear(); Save(); }
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value);
        public static int GetInt(string key, int defaultValue = 0) =>
            values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.Number && v.TryGetInt32(out var i) ? i : defaultValue;
        public static string GetString(string key, string defaultValue = "") =>
            values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : defaultValue;
    }

    public static class SystemInfo
    {
        /// <summary>A stable id of this device: a hash of the machine id (or the UNITY_DEVICE_ID setting).</summary>
        public static string deviceUniqueIdentifier { get; private set; }
        internal static void Reset(string setting)
        {
            var seed = System.IO.File.Exists("/etc/machine-id") ? System.IO.File.ReadAllText("/etc/machine-id").Trim() : Environment.MachineName;
            deviceUniqueIdentifier = setting ?? Convert.ToHexString(System.Security.Cryptography.MD5.HashData(System.Text.Encoding.UTF8.GetBytes(seed))).ToLowerInvariant();
        }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public TouchPhase phase;
        public Touch(Vector2 position, TouchPhase phase, int fingerId = 0) { this.position = position; this.phase = phase; this.fingerId = fingerId; }
    }

    /// <summary>Touches are set by the driver (Engine.SetTouches).</summary>
    public static class Input
    {
        public static Touch[] touches { get; internal set; } = new Touch[0];
        public static int touchCount => touches.Length;
        public static bool multiTouchEnabled { get; set; }
        public static Touch GetTouch(int index) => touches[index];
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; }
        public int buildIndex { get; }
        internal Scene(string name, int buildIndex) { this.name = name; this.buildIndex = buildIndex; }
        public bool IsValid() => name != null;
        public bool isLoaded => IsValid() && SceneManager.active.name == name && SceneManager.active.buildIndex == buildIndex;
    }

    /// <summary>Scenes have no content here: a load takes effect at the end of the frame, destroying every object not kept
    /// by DontDestroyOnLoad. A scene loaded by name has build index -1, one loaded by index has an empty name.</summary>
    public static class SceneManager
    {
        internal static Scene active;
        public static Scene GetActiveScene() => active;
        public static Scene GetSceneByName(string name) => active.name == name ? active : default;
        public static void LoadScene(string sceneName) => Engine.LoadScene(new Scene(sceneName, -1));
        public static void LoadScene(int sceneBuildIndex) => Engine.LoadScene(new Scene("", sceneBuildIndex));
    }
}
