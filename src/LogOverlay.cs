/*
 * Captures every log message through Application.RegisterLogCallback into parallel lists of text
 * and type. It draws the newest messages stacked up from the bottom of the screen, coloured by
 * type. Instance finds an existing overlay or creates one on a new GameObject, and the back quote
 * key toggles visibility.
 */
using System.Collections.Generic;
using UnityEngine;

public class LogOverlay : MonoBehaviour {
    private GUIStyle m_LabelStyle;
    private static LogOverlay s_Instance;

    public bool m_Visible = true;
    public float m_WindowSize = 0.25f;

    /// <summary>
    /// Awake is called directly here so that s_Instance and the log callback are set before the
    /// getter returns.
    /// </summary>
    public static LogOverlay Instance {
        get {
            if (s_Instance == null) {
                s_Instance = FindObjectOfType<LogOverlay>();
                if (s_Instance != null) {
                    s_Instance.Awake();
                }
            }

            if (s_Instance == null) {
                s_Instance = new GameObject().AddComponent<LogOverlay>();
                if (s_Instance != null) {
                    s_Instance.Awake();
                }
            }

            return s_Instance;
        }
    }

    private void Awake()
    {
        if (s_Instance == null) {
            s_Instance = this;
        }

        Application.RegisterLogCallback(HandleLog);

    }

    private void OnEnable()
    {
        Application.RegisterLogCallback(HandleLog);
    }

    /// <summary>
    /// Passing null removes the handler, so messages logged while the overlay is disabled are not
    /// captured.
    /// </summary>
    private void OnDisable()
    {
        Application.RegisterLogCallback(null);
    }

    /// <summary>
    /// Index i of m_GUILog and m_GUILogType describes the same message, and HandleLog is the only
    /// method that adds to either list.
    /// </summary>
    private List<GUIContent> m_GUILog = new List<GUIContent>();
    private List<LogType> m_GUILogType = new List<LogType>();
    private void HandleLog(string logString, string stackTrace, LogType type)
    {
        m_GUILog.Add(new GUIContent(logString));
        m_GUILogType.Add(type);
    }

    private void OnGUI()
    {
        if (Event.current.keyCode == KeyCode.BackQuote && Event.current.type == EventType.KeyDown)
        {
            m_Visible = !m_Visible;
        }

        if (!m_Visible)
            return;

        if (m_GUILog.Count <= 0)
            return;

        float width = Screen.width;
        float yOffset = Screen.height;

        // Walks from the newest message backward, moving each label up by its own height. Drawing
        // stops after the first label whose top lies above the window line. On a 768-pixel screen
        // with m_WindowSize 0.25 that line is at 576, so the last label drawn may cross it.
        for (int i = m_GUILog.Count - 1; i > -1; i--)
        {
            float height = GUI.skin.label.CalcHeight(m_GUILog[i], width);
            yOffset -= height;

            Color prevColor = GUI.color;
            switch (m_GUILogType[i])
            {
                case LogType.Log:
                    {
                        GUI.color = Color.white;
                        break;
                    }
                case LogType.Warning:
                    {
                        GUI.color = Color.yellow;
                        break;
                    }
                case LogType.Error:
                    {
                        GUI.color = Color.red;
                        break;
                    }
                case LogType.Exception:
                    {
                        GUI.color = Color.magenta;
                        break;
                    }
                default:
                    break;
            }
                GUI.Label(new Rect(0f, yOffset, width, height), m_GUILog[i]);
            GUI.color = prevColor;
            if (yOffset < Screen.height * (1 - m_WindowSize))
                break;
        }
    }

    public static void Visible(bool visible)
    {
        LogOverlay.Instance.m_Visible = visible;
    }
}
