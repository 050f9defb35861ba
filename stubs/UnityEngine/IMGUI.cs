// Plain stand-in of the engine's immediate-mode GUI (GUI, GUIContent, GUIStyle, GUISkin, Event) that src/ calls: nothing is drawn,
// each control is recorded as a text line for the Host.
//   GUI.BeginFrame() / GUI.NextEvent() / GUI.EndFrame(): as the engine calls OnGUI once per event, the frame loop calls it once
//     per Event.current: a KeyDown event for each key pressed this frame (Input.GetKeyDown), then a Repaint event. BeginFrame
//     makes the first event current, NextEvent the next one (false after Repaint). Controls are recorded on Repaint.
//   GUI.lastFrame: the controls drawn in the last complete frame, in drawing order, e.g.
//     Button "Host Game" (10,10,150,35)    Label "Name:" (10,50,60,20)    TextField #1 "value" (75,50,200,20)
//     with " color(r,g,b,a)" appended while GUI.color is not white; a line break in a text shows as \n.
//   GUI.QueueClick(text): the next frame's GUI.Button whose text equals it returns true (once).
//   GUI.QueueField(n, text): the next frame's n-th GUI.TextField (in drawing order, from 1) returns that text.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    public enum EventType { KeyDown = 4, Repaint = 7 }

    public class Event
    {
        public EventType type = EventType.Repaint;
        public KeyCode keyCode;
        public static Event current = new Event();
    }

    public class GUIContent
    {
        public string text = "";
        public GUIContent(string text) { this.text = text; }
    }

    public class GUIStyle
    {
        public bool wordWrap;
        /// <summary>Rough size: 16 px a line, 8 px a character when wrapping at width.</summary>
        public float CalcHeight(GUIContent content, float width)
        {
            int lines = 0;
            foreach (string line in (content.text ?? "").Split('\n'))
                lines += wordWrap && width >= 8f ? Math.Max(1, (int)Math.Ceiling(line.Length * 8f / width)) : 1;
            return lines * 16f;
        }
    }

    public class GUISkin
    {
        public GUIStyle label = new GUIStyle { wordWrap = true };
    }

    public static class GUI
    {
        public static Color color = Color.white;
        public static GUISkin skin = new GUISkin();
        public static List<string> lastFrame = new List<string>();

        static List<string> s_Drawn = new List<string>(), s_Clicks = new List<string>(), s_QueuedClicks = new List<string>();
        static Dictionary<int, string> s_Fields = new Dictionary<int, string>(), s_QueuedFields = new Dictionary<int, string>();
        static int s_FieldCount;
        static Queue<Event> s_Events = new Queue<Event>();
        static KeyCode[] s_Keys = (KeyCode[])Enum.GetValues(typeof(KeyCode));

        public static void QueueClick(string text) { s_QueuedClicks.Add(text); }
        public static void QueueField(int n, string text) { s_QueuedFields[n] = text; }

        public static void BeginFrame()
        {
            s_Drawn = new List<string>();
            s_FieldCount = 0;
            s_Clicks = s_QueuedClicks;
            s_QueuedClicks = new List<string>();
            s_Fields = s_QueuedFields;
            s_QueuedFields = new Dictionary<int, string>();
            foreach (KeyCode k in s_Keys)
                if (k > KeyCode.None && k < KeyCode.Mouse0 && Input.GetKeyDown(k)) s_Events.Enqueue(new Event { type = EventType.KeyDown, keyCode = k });
            s_Events.Enqueue(new Event());
            NextEvent();
        }

        public static bool NextEvent()
        {
            if (s_Events.Count == 0) return false;
            Event.current = s_Events.Dequeue();
            s_FieldCount = 0;
            return true;
        }

        public static void EndFrame()
        {
            lastFrame = s_Drawn;
            s_Clicks.Clear();
            s_Fields.Clear();
        }

        static void Record(string control, string text, Rect r)
        {
            if (Event.current.type != EventType.Repaint) return;
            string line = string.Format(CultureInfo.InvariantCulture, "{0} \"{1}\" ({2},{3},{4},{5})", control, (text ?? "").Replace("\n", "\\n"), r.x, r.y, r.width, r.height);
            if (color != Color.white) line += string.Format(CultureInfo.InvariantCulture, " color({0:0.##},{1:0.##},{2:0.##},{3:0.##})", color.r, color.g, color.b, color.a);
            s_Drawn.Add(line);
        }

        public static bool Button(Rect position, string text)
        {
            Record("Button", text, position);
            return s_Clicks.Remove(text);
        }

        public static void Label(Rect position, string text) { Record("Label", text, position); }
        public static void Label(Rect position, GUIContent content) { Label(position, content.text); }

        public static string TextField(Rect position, string text)
        {
            int n = ++s_FieldCount;
            string typed;
            if (s_Fields.TryGetValue(n, out typed)) { s_Fields.Remove(n); text = typed; }
            Record("TextField #" + n, text, position);
            return text;
        }
    }
}
