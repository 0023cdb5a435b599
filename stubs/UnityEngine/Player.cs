// Stand-in for the Unity engine (headless): the player loop, time, input and the text "screen".
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// The player loop of the stand-in (host-only API). Hosts create the start object and its
    /// script, then call Run (commands one a line) or Frame / Wait / Execute themselves.
    /// </summary>
    public static class Player
    {
        /// <summary>Where the player's prints go: sounds, show, echo, unknown commands.</summary>
        public static TextWriter Output { get; } = Console.Out;

        static readonly int s_sleepMs =
            int.TryParse(Environment.GetEnvironmentVariable("UNITY_FRAME_SLEEP_MS"), out int ms) ? Math.Max(0, ms) : 2;
        static bool s_quitSent;
        static TcpClient s_board;
        static StreamReader s_boardIn;
        static StreamWriter s_boardOut;
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        /// <summary>One frame: Start, Update, invokes, coroutines, LateUpdate, end of frame, destroys; time +0.02.</summary>
        public static void Frame()
        {
            Networking.UnityWebRequest.WaitForRequests();
            EventSystems.EventSystem.Tick();
            Stage.RunStarts();
            // FixedUpdate runs exactly once per frame here, unlike Unity, where it runs zero or
            // more times per frame to keep to a fixed timestep.
            Stage.RunMessage("FixedUpdate");
            Stage.RunMessage("Update");
            Stage.RunInvokes();
            Stage.RunCoroutines(false);
            Animator.Tick();
            Stage.RunMessage("LateUpdate");
            Stage.RunCoroutines(true);
            Stage.ProcessDestroys();
            Input.EndFrame();
            Time.Advance();
            if (s_sleepMs > 0) System.Threading.Thread.Sleep(s_sleepMs);
        }

        /// <summary>Runs frames for that much game time (stops early when the app quits).</summary>
        public static void Wait(float seconds)
        {
            int n = (int)Math.Round(seconds / Time.kStep);
            for (int i = 0; i < n && !Application.s_quit; i++) Frame();
        }

        /// <summary>Reads commands until EOF or quit, then sends OnApplicationQuit once.</summary>
        public static void Run(TextReader input)
        {
            Frame();
            string line;
            while (!Application.s_quit && (line = input.ReadLine()) != null) Execute(line);
            SendQuit();
            Output.Flush();
        }

        /// <summary>OnApplicationQuit on every script, once.</summary>
        public static void SendQuit()
        {
            if (s_quitSent) return;
            s_quitSent = true;
            Stage.Broadcast("OnApplicationQuit", false, false, null);
        }

        /// <summary>One command line (see README of the stand-in): key, hold, release, click, move, touch,
        /// wait, frame, show, focus, quit, echo, board.</summary>
        public static void Execute(string line)
        {
            if (line == null) return;
            string t = line.Trim();
            if (t.Length == 0 || t.StartsWith("#")) return;
            string[] w = t.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            string cmd = w[0].ToLowerInvariant();
            string arg = t.Substring(w[0].Length).Trim();
            try
            {
                switch (cmd)
                {
                    case "key" when Keys(arg) is KeyCode[] k:
                        Input.Press(k); Step(); Input.Release(k); Step(); Step(); return;
                    case "hold" when Keys(arg) is KeyCode[] k:
                        Input.Press(k); Step(); return;
                    case "release" when Keys(arg) is KeyCode[] k:
                        Input.Release(k); Step(); return;
                    case "click" when Point(w, out var p):
                        Input.s_mouse = p; Input.Press(KeyCode.Mouse0); Step(); Input.Release(KeyCode.Mouse0); Step(); Step(); return;
                    case "move" when Point(w, out var p):
                        Input.s_mouse = p; Step(); return;
                    case "touch" when Point(w, out var p):
                        Input.SetTouch(p, TouchPhase.Began); Step(); Input.SetTouch(p, TouchPhase.Ended); Step(); Input.s_touches.Clear(); return;
                    case "wait" when w.Length == 2 && float.TryParse(w[1], NumberStyles.Float, Inv, out float s):
                        Wait(s); return;
                    case "frame":
                        int n = 1;
                        if (w.Length == 1 || int.TryParse(w[1], out n)) { for (int i = 0; i < n; i++) Step(); return; }
                        break;
                    case "show": Show(); return;
                    case "focus" when w.Length == 2 && (w[1].ToLowerInvariant() == "on" || w[1].ToLowerInvariant() == "off"):
                        bool on = w[1].ToLowerInvariant() == "on";
                        Stage.Broadcast("OnApplicationFocus", true, true, on);
                        return;
                    case "quit": Application.Quit(); return;
                    case "echo": Output.WriteLine(arg); return;
                }
                if (cmd.StartsWith("board")) { Board(t); return; }
            }
            catch (Exception e) { Stage.LogException(e); return; }
            Output.WriteLine("? " + line);
        }

        // A frame of a command, unless the app has quit.
        static void Step() { if (!Application.s_quit) Frame(); }

        static KeyCode[] Keys(string arg)
        {
            if (arg.Length == 0) return null;
            var list = new List<KeyCode>();
            foreach (var part in arg.Split('+'))
            {
                if (!Enum.TryParse(part.Trim(), true, out KeyCode k) || int.TryParse(part.Trim(), out _)) return null;
                list.Add(k);
            }
            return list.ToArray();
        }
        // X Y from the top-left corner -> Unity's bottom-left screen coordinates.
        static bool Point(string[] w, out Vector3 p)
        {
            p = default;
            if (w.Length != 3 || !float.TryParse(w[1], NumberStyles.Float, Inv, out float x) ||
                !float.TryParse(w[2], NumberStyles.Float, Inv, out float y)) return false;
            p = new Vector3(x, Screen.height - y, 0);
            return true;
        }

        static void Board(string line)
        {
            string port = Environment.GetEnvironmentVariable("BOARD_CONTROL_PORT");
            if (string.IsNullOrEmpty(port)) { Output.WriteLine("board: no board stand-in"); return; }
            try
            {
                if (s_board == null)
                {
                    s_board = new TcpClient("127.0.0.1", int.Parse(port));
                    var ns = s_board.GetStream();
                    s_boardIn = new StreamReader(ns, new UTF8Encoding(false));
                    s_boardOut = new StreamWriter(ns, new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" };
                }
                s_boardOut.WriteLine(line);
                string reply = s_boardIn.ReadLine();
                if (reply != null && !reply.StartsWith("ok")) Output.WriteLine(reply);
            }
            catch (Exception e)
            {
                Output.WriteLine("board: " + e.Message);
                s_board?.Close(); s_board = null;
            }
            System.Threading.Thread.Sleep(50);
            Step();
        }

        /// <summary>Prints what a person would see: the active objects that show graphics, and their text.</summary>
        public static void Show()
        {
            var sb = new StringBuilder();
            sb.Append("== screen t=").Append(Time.time.ToString("0.00", Inv)).Append("s ==\n");
            foreach (var r in Stage.s_roots.ToArray()) ShowTree(r.m_gameObject, 0, 1f, sb);
            sb.Append("==\n");
            Output.Write(sb.ToString());
            Output.Flush();
        }
        static bool ShowTree(GameObject go, int depth, float alpha, StringBuilder sb)
        {
            if (go.m_destroyed || !go.activeInHierarchy) return false;
            var cg = go.Existing(typeof(CanvasGroup)) as CanvasGroup;
            if (cg != null && cg.enabled) { if (cg.alpha <= 0f) return false; alpha *= cg.alpha; }
            var g = go.m_components.OfType<UI.Graphic>().FirstOrDefault(x => !x.m_destroyed && x.enabled);
            var sub = new StringBuilder();
            bool any = false;
            foreach (var c in go.m_transform.m_children.ToArray()) any |= ShowTree(c.m_gameObject, depth + 1, alpha, sub);
            if (g == null && !any) return false;
            sb.Append(' ', depth * 2).Append(go.name);
            if (g != null)
            {
                switch (g)
                {
                    case UI.Text tx: sb.Append(" \"").Append(Esc(tx.text)).Append('"'); break;
                    case TMPro.TMP_Text tm: sb.Append(" \"").Append(Esc(tm.text)).Append('"'); break;
                    case UI.Image im when !Object.IsNull(im.sprite): sb.Append(" [").Append(im.sprite.name).Append(']'); break;
                    case UI.RawImage ri when !Object.IsNull(ri.texture): sb.Append(" [").Append(ri.texture.name).Append(']'); break;
                }
                // a filled image (a progress line or bar) shows that much of itself
                if (g is UI.Image fi && fi.type == UI.Image.Type.Filled) sb.Append(" (fill ").Append(fi.fillAmount.ToString("0.00", Inv)).Append(')');
                Color c = g.color;
                if (c.r < 1f || c.g < 1f || c.b < 1f) sb.Append(" {").Append(ColorName(c)).Append('}');
                float a = c.a * alpha;
                if (a < 1f) sb.Append(" (alpha ").Append(a.ToString("0.00", Inv)).Append(')');
                // where it is on the screen: its centre in pixels from the top-left corner
                Vector3 p = go.transform.position;
                sb.Append(" @").Append(Mathf.RoundToInt(p.x + Screen.width / 2f)).Append(',').Append(Mathf.RoundToInt(Screen.height / 2f - p.y));
            }
            sb.Append('\n').Append(sub);
            return true;
        }
        static string ColorName(Color c)
        {
            if (c.r == 0f && c.g == 1f && c.b == 0f) return "green";
            if (c.r == 1f && c.g == 0f && c.b == 0f) return "red";
            if (c.r == 0f && c.g == 0f && c.b == 1f) return "blue";
            if (c.r == 0f && c.g == 0f && c.b == 0f) return "black";
            Color32 c32 = c;
            return string.Format("#{0:X2}{1:X2}{2:X2}", c32.r, c32.g, c32.b);
        }
        static string Esc(string s) => (s ?? "").Replace("\r", "").Replace("\n", "\\n");
    }

    public static class Time
    {
        internal const float kStep = 0.02f;
        internal static double s_time;
        internal static int s_frame;
        /// <summary>
        /// Game time is the frame count times 0.02 and has no tie to real time, unlike Unity's
        /// clock; for example, after 50 frames time reads 1.0.
        /// </summary>
        internal static void Advance() { s_frame++; s_time = s_frame * (double)kStep; }

        /// <summary>
        /// deltaTime is always 0.02 here, unlike Unity, where it is the measured duration of the
        /// last frame.
        /// </summary>
        public static float deltaTime => kStep;
        public static float time => (float)s_time;
        public static int frameCount => s_frame;
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> s_held = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> s_down = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> s_up = new HashSet<KeyCode>();
        internal static readonly List<Touch> s_touches = new List<Touch>();
        internal static Vector3 s_mouse;

        internal static void Press(params KeyCode[] keys)
        {
            foreach (var k in keys) if (s_held.Add(k)) s_down.Add(k);
        }
        internal static void Release(params KeyCode[] keys)
        {
            foreach (var k in keys) if (s_held.Remove(k)) s_up.Add(k);
        }
        internal static void SetTouch(Vector3 p, TouchPhase phase)
        {
            s_touches.Clear();
            s_touches.Add(new Touch { fingerId = 0, position = p, phase = phase });
        }
        internal static void EndFrame()
        {
            s_down.Clear(); s_up.Clear();
            for (int i = s_touches.Count - 1; i >= 0; i--)
            {
                var t = s_touches[i];
                if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled) s_touches.RemoveAt(i);
                else if (t.phase == TouchPhase.Began || t.phase == TouchPhase.Moved) { t.phase = TouchPhase.Stationary; s_touches[i] = t; }
            }
        }

        public static bool GetKey(KeyCode key) => s_held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => s_down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => s_up.Contains(key);
        public static Vector3 mousePosition => s_mouse;
        public static bool GetMouseButton(int button) => s_held.Contains(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => s_down.Contains(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => s_up.Contains(KeyCode.Mouse0 + button);
        public static int touchCount => s_touches.Count;
        public static Touch[] touches => s_touches.ToArray();
        /// <summary>
        /// Always empty here, unlike Unity, which names each connected controller.
        /// </summary>
        public static string[] GetJoystickNames() => new string[0];

        /// <summary>
        /// GetAxis gives the same raw -1, 0 or 1 as GetAxisRaw here, unlike Unity, which smooths
        /// GetAxis using the Input Manager's sensitivity and gravity.
        /// </summary>
        public static float GetAxis(string axisName) => GetAxisRaw(axisName);
        public static float GetAxisRaw(string axisName)
        {
            switch (axisName)
            {
                case "Horizontal": return (GetKey(KeyCode.RightArrow) || GetKey(KeyCode.D) ? 1 : 0) - (GetKey(KeyCode.LeftArrow) || GetKey(KeyCode.A) ? 1 : 0);
                case "Vertical": return (GetKey(KeyCode.UpArrow) || GetKey(KeyCode.W) ? 1 : 0) - (GetKey(KeyCode.DownArrow) || GetKey(KeyCode.S) ? 1 : 0);
                // An unknown axis name gives 0 here, unlike Unity, which throws an
                // ArgumentException for an axis that is not set up.
                default: return 0f;
            }
        }
        static KeyCode[] ButtonKeys(string name)
        {
            switch (name)
            {
                case "Fire1": return new[] { KeyCode.LeftControl, KeyCode.Mouse0 };
                case "Fire2": return new[] { KeyCode.LeftAlt, KeyCode.Mouse1 };
                case "Fire3": return new[] { KeyCode.LeftShift, KeyCode.Mouse2 };
                case "Jump": return new[] { KeyCode.Space };
                case "Submit": return new[] { KeyCode.Return, KeyCode.KeypadEnter, KeyCode.Space };
                case "Cancel": return new[] { KeyCode.Escape };
                // An unknown button name matches no key, so GetButton returns false, unlike Unity,
                // which throws an ArgumentException for an undefined button.
                default: return new KeyCode[0];
            }
        }
        public static bool GetButton(string name) => ButtonKeys(name).Any(GetKey);
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Exclaim = 33, DoubleQuote = 34, Hash = 35, Dollar = 36, Percent = 37, Ampersand = 38, Quote = 39,
        LeftParen = 40, RightParen = 41, Asterisk = 42, Plus = 43, Comma = 44, Minus = 45, Period = 46, Slash = 47,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Colon = 58, Semicolon = 59, Less = 60, Equals = 61, Greater = 62, Question = 63, At = 64,
        LeftBracket = 91, Backslash = 92, RightBracket = 93, Caret = 94, Underscore = 95, BackQuote = 96,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        LeftCurlyBracket = 123, Pipe = 124, RightCurlyBracket = 125, Tilde = 126, Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadPeriod = 266, KeypadDivide = 267, KeypadMultiply = 268, KeypadMinus = 269, KeypadPlus = 270,
        KeypadEnter = 271, KeypadEquals = 272,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Insert = 277, Home = 278, End = 279,
        PageUp = 280, PageDown = 281,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, F13, F14, F15,
        Numlock = 300, CapsLock = 301, ScrollLock = 302, RightShift = 303, LeftShift = 304,
        RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308,
        RightCommand = 309, RightApple = 309, LeftCommand = 310, LeftApple = 310, LeftWindows = 311, RightWindows = 312,
        AltGr = 313, Help = 315, Print = 316, SysReq = 317, Break = 318, Menu = 319,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6,
        JoystickButton0 = 330, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton4, JoystickButton5,
        JoystickButton6, JoystickButton7, JoystickButton8, JoystickButton9,
    }

    // ---- yield instructions ----
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }
    public abstract class CustomYieldInstruction : System.Collections.IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    /// <summary>Something a coroutine can wait for (web requests, unloading assets).</summary>
    public class AsyncOperation : YieldInstruction
    {
        volatile bool m_done;
        public bool isDone => m_done;
        internal void SetDone() => m_done = true;
    }
}
