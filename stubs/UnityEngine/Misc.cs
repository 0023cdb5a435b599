// Stand-in for the Unity engine (headless): application, screen, debug log, player prefs, cursor,
// scenes, Android bridge (does nothing) and the attributes scripts use.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
        LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17,
    }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum SystemLanguage { Korean = 23, English = 10, Japanese = 22, Chinese = 6, Unknown = 43 }
    public enum ThreadPriority { Low, BelowNormal, Normal, High = 4 }

    public static class Application
    {
        internal static volatile bool s_quit;
        public static RuntimePlatform platform => RuntimePlatform.WindowsPlayer;
        public static string version => Environment.GetEnvironmentVariable("UNITY_APP_VERSION") is string v && v.Length > 0 ? v : "1.0.0";
        public static string productName { get; set; } = "Player";
        public static string companyName { get; set; } = "Company";
        public static string identifier => "com.company.player";
        public static string unityVersion => "2020.3.0f1";
        public static bool isPlaying => true;
        public static bool isEditor => false;
        public static bool isMobilePlatform => false;
        public static bool isFocused { get; internal set; } = true;
        public static bool runInBackground { get; set; }
        public static int targetFrameRate { get; set; } = -1;
        public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.Normal;
        public static SystemLanguage systemLanguage => SystemLanguage.English;
        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;
        public static string dataPath => Path.Combine(Directory.GetCurrentDirectory(), "Data").Replace('\\', '/');
        public static string persistentDataPath => Path.Combine(Directory.GetCurrentDirectory(), "PersistentData").Replace('\\', '/');
        public static string streamingAssetsPath => dataPath + "/StreamingAssets";
        public static string temporaryCachePath => Path.Combine(Directory.GetCurrentDirectory(), "Temp").Replace('\\', '/');
        public static string consoleLogPath => "";
        /// <summary>Ends the player loop after the current frame.</summary>
        public static void Quit() => s_quit = true;
        public static void Quit(int exitCode) => s_quit = true;
        public static void OpenURL(string url) => Player.Output.WriteLine("[url] " + url);
        public static event Action quitting;
        public static event Func<bool> wantsToQuit;
        public static event Action<bool> focusChanged;
        public static event LogCallback logMessageReceived;
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
        public override string ToString() => $"{width} x {height} @ {refreshRate}Hz";
    }
    public enum FullScreenMode { ExclusiveFullScreen, FullScreenWindow, MaximizedWindow, Windowed }
    public enum ScreenOrientation { Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5 }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1080;
        public static int height { get; private set; } = 1920;
        public static bool fullScreen { get; set; } = true;
        public static FullScreenMode fullScreenMode { get; set; } = FullScreenMode.FullScreenWindow;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static float dpi => 96f;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
        public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60 };
        public static Resolution[] resolutions => new[] { currentResolution };
        public static Rect safeArea => new Rect(0, 0, width, height);
        public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
        public static void SetResolution(int w, int h, bool full, int refreshRate) => SetResolution(w, h, full);
        public static void SetResolution(int w, int h, FullScreenMode mode) { SetResolution(w, h, mode != FullScreenMode.Windowed); fullScreenMode = mode; }
    }

    /// <summary>Log lines go to stderr, prefixed "[log] ".</summary>
    public static class Debug
    {
        public static bool isDebugBuild => false;
        static void Write(object message) => Console.Error.WriteLine("[log] " + Convert.ToString(message, CultureInfo.InvariantCulture));
        public static void Log(object message) => Write(message);
        public static void Log(object message, Object context) => Write(message);
        public static void LogWarning(object message) => Write(message);
        public static void LogWarning(object message, Object context) => Write(message);
        public static void LogError(object message) => Write(message);
        public static void LogError(object message, Object context) => Write(message);
        public static void LogFormat(string format, params object[] args) => Write(string.Format(format, args));
        public static void LogWarningFormat(string format, params object[] args) => Write(string.Format(format, args));
        public static void LogErrorFormat(string format, params object[] args) => Write(string.Format(format, args));
        public static void LogException(Exception exception) => Write(exception?.GetType().Name + ": " + exception?.Message);
        public static void LogException(Exception exception, Object context) => LogException(exception);
        public static void Assert(bool condition) { if (!condition) Write("Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) Write(message); }
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void Break() { }
    }

    /// <summary>Kept in memory (per process).</summary>
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> s_values = new Dictionary<string, object>();
        public static void SetInt(string key, int value) => s_values[key] = value;
        public static void SetFloat(string key, float value) => s_values[key] = value;
        public static void SetString(string key, string value) => s_values[key] = value;
        public static int GetInt(string key, int defaultValue = 0) => s_values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => s_values.TryGetValue(key, out var v) && v is float f ? f : defaultValue;
        public static string GetString(string key, string defaultValue = "") => s_values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static bool HasKey(string key) => s_values.ContainsKey(key);
        public static void DeleteKey(string key) => s_values.Remove(key);
        public static void DeleteAll() => s_values.Clear();
        public static void Save() { }
    }

    public enum CursorLockMode { None, Locked, Confined }
    public enum CursorMode { Auto, ForceSoftware }
    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode mode) { }
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier => "0000000000000000000000000000000000000000";
        public static string deviceName => Environment.MachineName;
        public static string deviceModel => "PC";
        public static string operatingSystem => "Windows 10  (10.0.0) 64bit";
        public static OperatingSystemFamily operatingSystemFamily => OperatingSystemFamily.Windows;
        public static int systemMemorySize => 8192;
        public static int processorCount => Environment.ProcessorCount;
        public static string processorType => "CPU";
        public static string graphicsDeviceName => "Headless";
        public static int graphicsMemorySize => 0;
    }
    public enum OperatingSystemFamily { Other, MacOSX, Windows, Linux }

    // ---- Android bridge: calls do nothing and return defaults ----
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args) { }
        public void Call(string methodName, params object[] args) { }
        public T Call<T>(string methodName, params object[] args) => default;
        public void CallStatic(string methodName, params object[] args) { }
        public T CallStatic<T>(string methodName, params object[] args) => default;
        public T Get<T>(string fieldName) => default;
        public void Set<T>(string fieldName, T val) { }
        public T GetStatic<T>(string fieldName) => default;
        public void SetStatic<T>(string fieldName, T val) { }
        public void Dispose() { }
    }
    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
    public class AndroidJavaProxy
    {
        public AndroidJavaProxy(string javaInterface) { }
    }

    // ---- attributes ----
    public sealed class SerializeField : Attribute { }
    public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeReference : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class PropertyAttribute : Attribute { }
    public sealed class HeaderAttribute : PropertyAttribute { public readonly string header; public HeaderAttribute(string header) { this.header = header; } }
    public sealed class RangeAttribute : PropertyAttribute { public readonly float min, max; public RangeAttribute(float min, float max) { this.min = min; this.max = max; } }
    public sealed class TooltipAttribute : PropertyAttribute { public readonly string tooltip; public TooltipAttribute(string tooltip) { this.tooltip = tooltip; } }
    public sealed class SpaceAttribute : PropertyAttribute { public readonly float height; public SpaceAttribute() { height = 8; } public SpaceAttribute(float height) { this.height = height; } }
    public sealed class TextAreaAttribute : PropertyAttribute { public TextAreaAttribute() { } public TextAreaAttribute(int minLines, int maxLines) { } }
    public sealed class MultilineAttribute : PropertyAttribute { public MultilineAttribute() { } public MultilineAttribute(int lines) { } }
    public sealed class MinAttribute : PropertyAttribute { public MinAttribute(float min) { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; m_Type2 = requiredComponent3; }
    }
    [AttributeUsage(AttributeTargets.Class)] public sealed class DisallowMultipleComponent : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteAlways : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } public AddComponentMenu(string menuName, int order) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class CreateAssetMenuAttribute : Attribute { public string fileName { get; set; } public string menuName { get; set; } public int order { get; set; } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class DefaultExecutionOrder : Attribute { public DefaultExecutionOrder(int order) { } }
    [AttributeUsage(AttributeTargets.Method)] public sealed class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
    [AttributeUsage(AttributeTargets.Method)] public sealed class RuntimeInitializeOnLoadMethodAttribute : Attribute { public RuntimeInitializeOnLoadMethodAttribute() { } public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType t) { } }
    public enum RuntimeInitializeLoadType { AfterSceneLoad, BeforeSceneLoad }

    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum HorizontalWrapMode { Wrap, Overflow }
    public enum VerticalWrapMode { Truncate, Overflow }

    public class Font : Object
    {
        public Font() { }
        public Font(string name) { this.name = name; }
        public int fontSize => 14;
        public static Font CreateDynamicFontFromOSFont(string fontname, int size) => new Font(fontname);
        public static string[] GetOSInstalledFontNames() => new string[0];
    }
    public class Material : Object
    {
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { shader = source?.shader; color = source?.color ?? Color.white; }
        public Shader shader { get; set; }
        public Color color { get; set; } = Color.white;
        public Texture mainTexture { get; set; }
        public void SetColor(string name, Color value) { }
        public void SetFloat(string name, float value) { }
        public void SetTexture(string name, Texture value) { }
    }
    public class Shader : Object
    {
        public static Shader Find(string name) => new Shader { name = name };
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }
    public struct Scene
    {
        internal string m_name;
        internal int m_index;
        public string name => m_name ?? "Main";
        public int buildIndex => m_index;
        public bool isLoaded => true;
        public bool IsValid() => true;
        public GameObject[] GetRootGameObjects() => UnityEngine.Stage.s_roots.ConvertAll(t => t.gameObject).ToArray();
    }
    /// <summary>There are no scene files: loading a scene prints it and keeps the current objects.</summary>
    public static class SceneManager
    {
        static Scene s_active = new Scene { m_name = "Main" };
        public static int sceneCount => 1;
        public static int sceneCountInBuildSettings => 1;
        public static Scene GetActiveScene() => s_active;
        public static Scene GetSceneAt(int index) => s_active;
        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            Player.Output.WriteLine("[scene] " + sceneName);
            s_active = new Scene { m_name = sceneName };
        }
        public static void LoadScene(int index) { Player.Output.WriteLine("[scene] " + index); s_active = new Scene { m_name = "Scene" + index, m_index = index }; }
        public static AsyncOperation LoadSceneAsync(string sceneName) { LoadScene(sceneName); var op = new AsyncOperation(); op.SetDone(); return op; }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) => LoadSceneAsync(sceneName);
        public static AsyncOperation LoadSceneAsync(int index) { LoadScene(index); var op = new AsyncOperation(); op.SetDone(); return op; }
        public static AsyncOperation UnloadSceneAsync(string sceneName) { var op = new AsyncOperation(); op.SetDone(); return op; }
    }
}

namespace UnityEngine.Scripting
{
    [AttributeUsage(AttributeTargets.All, Inherited = false)]
    public sealed class PreserveAttribute : Attribute { }
}
