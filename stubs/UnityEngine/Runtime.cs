// Stand-in for Unity's runtime services (Time, Input, Screen, Application, SceneManager, PlayerPrefs, Resources, Debug,
// LayerMask and the script attributes): part of the engine stand-in. Settings: PLAYERPREFS_FILE (where PlayerPrefs
// are saved), UNITY_PLATFORM (Application.platform's name). The host sets input between frames.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        static float frameDelta;
        internal static bool inFixedStep;
        public static float deltaTime { get => inFixedStep ? fixedDeltaTime : frameDelta; private set => frameDelta = value; }
        public static float unscaledTime { get; private set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float fixedTime { get; internal set; }
        public static float timeScale { get; set; } = 1f;
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; private set; }

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledTime += dt;
            // realtimeSinceStartup moves forward by the dt that the host passes in. Unity instead
            // measures real wall-clock time.
            realtimeSinceStartup += dt;
            deltaTime = dt * timeScale;
            time += deltaTime;
        }
        internal static void Reset()
        {
            time = deltaTime = unscaledTime = fixedTime = realtimeSinceStartup = 0;
            frameCount = 0;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
        }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308,
        Menu = 319, Mouse0 = 323, Mouse1, Mouse2,
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; }
        public float deltaTime { get; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static readonly HashSet<string> held = new HashSet<string>(), before = new HashSet<string>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static bool axesReset;
        static Touch[] touchList = new Touch[0];

        public static Vector3 mousePosition { get; set; }
        public static Touch[] touches => touchList.ToArray();
        public static int touchCount => touchList.Length;
        public static Touch GetTouch(int index) => touchList[index];

        // host side: state to hold from the next frame on
        public static void SetKey(string key, bool down) { if (down) held.Add(key.ToLowerInvariant()); else held.Remove(key.ToLowerInvariant()); }
        public static void SetKey(KeyCode key, bool down) => SetKey(Name(key), down);
        public static void SetMouseButton(int button, bool down) => SetKey("mouse " + button, down);
        public static void SetAxis(string axis, float value) => axes[axis] = value;
        public static void SetTouches(params Touch[] list) => touchList = list ?? new Touch[0];

        static string Name(KeyCode key) => key >= KeyCode.Mouse0 && key <= KeyCode.Mouse2 ? "mouse " + (key - KeyCode.Mouse0)
            : key >= KeyCode.Alpha0 && key <= KeyCode.Alpha9 ? ((int)(key - KeyCode.Alpha0)).ToString()
            : key == KeyCode.LeftShift ? "left shift" : key == KeyCode.RightShift ? "right shift" : key.ToString().ToLowerInvariant();

        /// <summary>
        /// An unknown key name reads as not held here. Unity throws an ArgumentException for a key
        /// name it does not know.
        /// </summary>
        public static bool GetKey(string key) => held.Contains(key.ToLowerInvariant());
        public static bool GetKey(KeyCode key) => GetKey(Name(key));
        public static bool GetKeyDown(string key) => GetKey(key) && !before.Contains(key.ToLowerInvariant());
        public static bool GetKeyDown(KeyCode key) => GetKeyDown(Name(key));
        public static bool GetKeyUp(string key) => !GetKey(key) && before.Contains(key.ToLowerInvariant());
        public static bool GetKeyUp(KeyCode key) => GetKeyUp(Name(key));
        public static bool GetMouseButton(int button) => GetKey("mouse " + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown("mouse " + button);
        public static bool GetMouseButtonUp(int button) => GetKeyUp("mouse " + button);

        // named buttons: held as keys of the same name ("Jump", "Fire1", ...)
        public static bool GetButton(string name) => GetKey(name);
        public static bool GetButtonDown(string name) => GetKeyDown(name);
        /// <summary>
        /// Returns the raw value the host set, with no smoothing, and 0 for an axis never set.
        /// Unity throws for an axis that is not defined in the input settings.
        /// </summary>
        public static float GetAxis(string name) => !axesReset && axes.TryGetValue(name, out var v) ? v : 0f;
        public static void ResetInputAxes() { axesReset = true; before.UnionWith(held); }

        internal static void BeginFrame() { }
        internal static void EndFrame()
        {
            before.Clear();
            before.UnionWith(held);
            axesReset = false;
        }
        internal static void Reset()
        {
            held.Clear(); before.Clear(); axes.Clear(); axesReset = false;
            touchList = new Touch[0];
            mousePosition = Vector3.zero;
        }
    }

    public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

    public static class Screen
    {
        /// <summary>
        /// Width and height are fixed at 1280 by 720. Unity reports the current window or display
        /// size.
        /// </summary>
        public static int width { get; } = 1280;
        public static int height { get; } = 720;
        public static int sleepTimeout { get; set; }
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        internal static void RaiseLog(string message, string trace, LogType type) => logMessageReceived?.Invoke(message, trace, type);

        public static bool isQuitting { get; private set; }
        public static string lastOpenedURL { get; private set; }
        /// <summary>
        /// The platform is read from the environment on each access. Unity reports the platform the
        /// player is actually running on.
        /// </summary>
        public static RuntimePlatform platform =>
            Enum.TryParse<RuntimePlatform>(Environment.GetEnvironmentVariable("UNITY_PLATFORM") ?? "", true, out var p) ? p : RuntimePlatform.LinuxPlayer;
        public static bool isMobilePlatform => platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer;

        [Obsolete] public static void LoadLevel(string name) => Engine.LoadScene(name);
        [Obsolete] public static void LoadLevel(int index) => Engine.LoadScene(Engine.SceneName(index));
        /// <summary>
        /// Only records the URL and logs it; nothing is opened, unlike Unity, which hands the URL
        /// to the system.
        /// </summary>
        public static void OpenURL(string url) { lastOpenedURL = url; Debug.Log("OpenURL: " + url); }
        /// <summary>
        /// Sends OnApplicationQuit and saves the prefs but leaves the process running, unlike a
        /// Unity player, which exits. Calls after the first do nothing.
        /// </summary>
        public static void Quit()
        {
            if (isQuitting) return;
            isQuitting = true;
            Engine.SendToAll("OnApplicationQuit");
            PlayerPrefs.Save();
            Debug.Log("Application.Quit");
        }
        internal static void Reset() { isQuitting = false; lastOpenedURL = null; }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        static void Write(LogType type, object message)
        {
            var text = message?.ToString() ?? "Null";
            Console.WriteLine(type == LogType.Log ? text : type + ": " + text);
            // The callback always gets an empty stack trace, where Unity can pass one. The context
            // argument of the overloads above is ignored.
            Application.RaiseLog(text, "", type);
        }
        public static void Log(object message) => Write(LogType.Log, message);
        public static void Log(object message, Object context) => Write(LogType.Log, message);
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogWarning(object message, Object context) => Write(LogType.Warning, message);
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogError(object message, Object context) => Write(LogType.Error, message);
        public static void LogException(Exception e) => Write(LogType.Exception, e);
    }

    /// <summary>
    /// Values live in memory and in one JSON file written only by Save. Unity keeps them in the
    /// platform's own store, such as the registry or a plist.
    /// </summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, JsonElement> values;
        public static string FilePath => Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") ?? Path.Combine(Path.GetTempPath(), "playerprefs.json");

        static Dictionary<string, JsonElement> Values
        {
            get
            {
                if (values != null) return values;
                try { values = JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath)); }
                catch (Exception) { values = null; }
                return values ??= new Dictionary<string, JsonElement>();
            }
        }
        static void Set(string key, object v) => Values[key] = JsonSerializer.SerializeToElement(v);

        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value ?? "");
        public static int GetInt(string key, int defaultValue = 0) =>
            Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.Number && v.TryGetInt32(out var i) ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) =>
            Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.Number ? v.GetSingle() : defaultValue;
        public static string GetString(string key, string defaultValue = "") =>
            Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : defaultValue;
        public static void Save()
        {
            var dir = Path.GetDirectoryName(Path.GetFullPath(FilePath));
            Directory.CreateDirectory(dir);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values, new JsonSerializerOptions { WriteIndented = true }));
        }
        /// <summary>Forgets what is held in memory; the next read loads the file again (a new process).</summary>
        public static void Reload() => values = null;
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        /// <summary>Host side: an asset (a prefab built with Engine.BuildPrefab, a clip, ...) under its Resources path.</summary>
        public static void Register(string path, Object asset) => assets[path] = asset;
        internal static void Clear() => assets.Clear();

        /// <summary>
        /// Finds only assets the host has registered. Unity loads from the project's Resources
        /// folders.
        /// </summary>
        public static Object Load(string path) => assets.TryGetValue(path, out var a) && a ? a : null;
        public static T Load<T>(string path) where T : Object => Load(path) as T;
        public static Object Load(string path, Type type) => type.IsInstanceOfType(Load(path)) ? Load(path) : null;
        public static Object[] LoadAll(string path) => LoadAll(path, typeof(Object));
        public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).Cast<T>().ToArray();
        public static Object[] LoadAll(string path, Type type)
        {
            var prefix = path.TrimEnd('/') + "/";
            return assets.Where(a => (path == "" || a.Key.StartsWith(prefix)) && a.Value && type.IsInstanceOfType(a.Value))
                         .Select(a => a.Value).ToArray();
        }
    }

    public struct LayerMask
    {
        static readonly string[] names = new string[32];
        static LayerMask() { names[0] = "Default"; names[1] = "TransparentFX"; names[2] = "Ignore Raycast"; names[4] = "Water"; names[5] = "UI"; }
        /// <summary>Host side: the project's layer table.</summary>
        public static void SetLayerName(int layer, string name) => names[layer] = name;

        public int value { get; set; }
        public static implicit operator int(LayerMask m) => m.value;
        public static implicit operator LayerMask(int v) => new LayerMask { value = v };
        public static int NameToLayer(string layerName) => Array.IndexOf(names, layerName);
        public static string LayerToName(int layer) => layer >= 0 && layer < 32 ? names[layer] ?? "" : "";
        public static int GetMask(params string[] layerNames) => layerNames.Select(NameToLayer).Where(l => l >= 0).Aggregate(0, (m, l) => m | (1 << l));
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; m_Type2 = requiredComponent3; }
    }
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class SpaceAttribute : Attribute { public SpaceAttribute(float height = 8) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class TextAreaAttribute : Attribute { public TextAreaAttribute(int minLines = 3, int maxLines = 3) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class DisallowMultipleComponent : Attribute { }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static AsyncOperation LoadScene(string sceneName) => Engine.LoadScene(sceneName);
        public static AsyncOperation LoadScene(int index) => Engine.LoadScene(Engine.SceneName(index));
        public static AsyncOperation LoadSceneAsync(string sceneName) => Engine.LoadScene(sceneName);
        public static AsyncOperation LoadSceneAsync(int index) => Engine.LoadScene(Engine.SceneName(index));
    }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class FormerlySerializedAsAttribute : Attribute { public FormerlySerializedAsAttribute(string oldName) { } }
}
