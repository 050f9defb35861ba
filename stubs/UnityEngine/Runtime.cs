// Plain stand-in of the engine's runtime statics, written for this project: Time, Input (driven by the Host),
// KeyCode, Debug (prints `[Log] text` etc.), Application, Screen, Cursor, QualitySettings and Gizmos (records text).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Engine state is kept in statics. Time.BeginFrame advances the clock by one frame step. Input
    /// reports a key as newly down from its first SetKey press until Input.EndFrame. Debug and
    /// Gizmos keep drawings as text lines, and log messages are printed and passed to registered
    /// callbacks.
    /// </summary>
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; private set; }

        internal static void BeginFrame(float dt)
        {
            unscaledDeltaTime = dt;
            deltaTime = dt;
            time += deltaTime;
            frameCount++;
        }
        internal static void Reset() { time = deltaTime = unscaledDeltaTime = 0; frameCount = 0; fixedDeltaTime = 0.02f; }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32, Exclaim = 33,
        DoubleQuote = 34, Hash = 35, Dollar = 36, Ampersand = 38, Quote = 39, LeftParen = 40, RightParen = 41, Asterisk = 42,
        Plus = 43, Comma = 44, Minus = 45, Period = 46, Slash = 47,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Colon = 58, Semicolon = 59, Less = 60, Equals = 61, Greater = 62, Question = 63, At = 64,
        LeftBracket = 91, Backslash = 92, RightBracket = 93, Caret = 94, Underscore = 95, BackQuote = 96,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadPeriod = 266, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter, KeypadEquals,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, F13, F14, F15,
        Numlock = 300, CapsLock, ScrollLock, RightShift, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6,
    }

    /// <summary>Keyboard and mouse state. The Host (or a test) presses keys with SetKey between frames; a key pressed
    /// before a frame reads as GetKeyDown during that frame.</summary>
    public static class Input
    {
        static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>(), s_Down = new HashSet<KeyCode>();
        public static Vector3 mousePosition { get; set; }
        public static Vector2 mouseScrollDelta { get; set; }

        public static void SetKey(KeyCode key, bool down)
        {
            if (down && s_Held.Add(key)) s_Down.Add(key);
            if (!down) s_Held.Remove(key);
        }
        public static void SetMouseButton(int button, bool down) { SetKey(KeyCode.Mouse0 + button, down); }
        internal static void EndFrame() { s_Down.Clear(); mouseScrollDelta = Vector2.zero; }
        internal static void Reset() { s_Held.Clear(); EndFrame(); mousePosition = Vector3.zero; }

        public static bool GetKey(KeyCode key) { return s_Held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return s_Down.Contains(key); }
        public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
        public static bool anyKey { get { return s_Held.Count > 0; } }

        public static float GetAxis(string axisName)
        {
            switch (axisName)
            {
                // Gives -1, 0 or 1 at once from the held keys, and opposite keys cancel to 0.
                // Unity's GetAxis eases keyboard input toward these values over several frames;
                // only its GetAxisRaw jumps straight to them.
                case "Horizontal": return Axis(KeyCode.D, KeyCode.RightArrow) - Axis(KeyCode.A, KeyCode.LeftArrow);
                case "Vertical": return Axis(KeyCode.W, KeyCode.UpArrow) - Axis(KeyCode.S, KeyCode.DownArrow);
                default: return 0f;
            }
        }
        static float Axis(KeyCode a, KeyCode b) { return GetKey(a) || GetKey(b) ? 1f : 0f; }
    }

    public enum LogType { Error, Warning, Log, Exception }

    public static class Debug
    {
        internal static readonly List<KeyValuePair<string, float>> s_Lines = new List<KeyValuePair<string, float>>();

        public static void Log(object message) { Write(LogType.Log, message); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        public static void LogError(object message) { Write(LogType.Error, message); }
        public static void LogException(Exception exception) { Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? ""); }

        static void Write(LogType type, object message, string stackTrace = "")
        {
            string text = message == null ? "Null" : Convert.ToString(message, CultureInfo.InvariantCulture);
            Console.WriteLine("[" + type + "] " + text);
            Application.Report(text, stackTrace, type);
        }

        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f, bool depthTest = true)
        {
            s_Lines.Add(new KeyValuePair<string, float>("Debug.DrawLine " + start + " -> " + end + " " + color, Time.time + duration));
        }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        static LogCallback s_Registered;
        public static event LogCallback logMessageReceived;

        public static bool isPlaying { get { return !EngineLoop.editorMode; } }
        public static bool isEditor { get { return EngineLoop.editorMode; } }
        /// <summary>
        /// The value is fixed here; Unity returns the version set in the project's player settings.
        /// </summary>
        public static string version { get { return "1.0"; } }
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }

        public static void Quit() { EngineLoop.quitRequested = true; }
        public static AsyncOperation LoadLevelAsync(string name) { return EngineLoop.LoadLevelAsync(name); }
        public static void RegisterLogCallback(LogCallback handler) { s_Registered = handler; }

        static bool s_Reporting;
        internal static void Report(string text, string stackTrace, LogType type)
        {
            if (s_Reporting) return;
            s_Reporting = true;
            try { s_Registered?.Invoke(text, stackTrace, type); logMessageReceived?.Invoke(text, stackTrace, type); }
            finally { s_Reporting = false; }
        }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1280;
        public static int height { get; private set; } = 720;
        /// <summary>
        /// Takes effect at once and ignores full; Unity changes the resolution only after the
        /// current frame ends.
        /// </summary>
        public static void SetResolution(int w, int h, bool full) { width = w; height = h; }
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
        public static int maxQueuedFrames { get; set; } = 2;
    }

    /// <summary>Records what OnDrawGizmos draws, as text lines, for the Host's `gizmos` command.</summary>
    public static class Gizmos
    {
        internal static readonly List<string> s_Drawn = new List<string>();
        public static Color color { get; set; } = Color.white;

        static void Add(string what) { s_Drawn.Add(what + " " + color); }
        public static void DrawLine(Vector3 from, Vector3 to) { Add("Line " + from + " -> " + to); }
        public static void DrawRay(Ray r) { Add("Ray " + r.origin + " dir " + r.direction); }
        public static void DrawWireCube(Vector3 center, Vector3 size) { Add("WireCube " + center + " size " + size); }
        public static void DrawSphere(Vector3 center, float radius) { Add("Sphere " + center + " r " + radius.ToString(CultureInfo.InvariantCulture)); }
    }
}
