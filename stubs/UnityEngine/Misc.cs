// Stand-in for the Unity engine (headless): application, screen, debug log, cursor, Android bridge
// (does nothing), the attributes scripts use and the SceneManagement namespace (no scene files).
using System;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
        LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17,
    }

    public static class Application
    {
        internal static volatile bool s_quit;
        public static RuntimePlatform platform => RuntimePlatform.WindowsPlayer;
        public static string version => Environment.GetEnvironmentVariable("UNITY_APP_VERSION") is string v && v.Length > 0 ? v : "1.0.0";
        public static bool runInBackground { get; set; }
        public static string persistentDataPath => Path.Combine(Directory.GetCurrentDirectory(), "PersistentData").Replace('\\', '/');
        /// <summary>Ends the player loop after the current frame.</summary>
        public static void Quit() => s_quit = true;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1080;
        public static int height { get; private set; } = 1920;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static void SetResolution(int w, int h, bool full) { width = w; height = h; }
    }

    /// <summary>Log lines go to stderr, prefixed "[log] ".</summary>
    public static class Debug
    {
        static void Write(object message) => Console.Error.WriteLine("[log] " + Convert.ToString(message, CultureInfo.InvariantCulture));
        public static void Log(object message) => Write(message);
        public static void LogError(object message) => Write(message);
        public static void LogFormat(string format, params object[] args) => Write(string.Format(format, args));
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
    }

    // ---- Android bridge: calls do nothing and return defaults ----
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args) { }
        public void CallStatic(string methodName, params object[] args) { }
        public T CallStatic<T>(string methodName, params object[] args) => default;
        public T GetStatic<T>(string fieldName) => default;
        public void Dispose() { }
    }
    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    // ---- attributes ----
    public sealed class SerializeField : Attribute { }

    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>Empty: no scene files, and scripts call nothing of it; kept for their `using UnityEngine.SceneManagement;`.</summary>
    public static class SceneManager { }
}

namespace UnityEngine.Scripting
{
    [AttributeUsage(AttributeTargets.All, Inherited = false)]
    public sealed class PreserveAttribute : Attribute { }
}
