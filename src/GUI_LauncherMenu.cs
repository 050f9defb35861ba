/*
 * Escape toggles a menu that starts hidden. Its buttons either shut TINetwork down and return to
 * HostOrJoin, or quit the application.
 */
using UnityEngine;

public class GUI_LauncherMenu : MonoBehaviour
{
    private bool m_MenuVisible = false;
    private TINetwork m_Network;

    void Awake()
    {
        GUIPanels.Register(this, "LauncherMenu");
        if (m_Network == null)
            m_Network = GetComponent<TINetwork>();
    }

    void OnGUI()
    {
        // OnGUI runs for several events per frame, and checking for KeyDown makes one key press
        // toggle the menu once.
        if (Event.current.keyCode == KeyCode.Escape && Event.current.type == EventType.KeyDown)
        {
            m_MenuVisible = !m_MenuVisible;
        }

        if (!m_MenuVisible)
            return;

        if (GUI.Button(new Rect(10, 10, 150, 35), "Disconnect"))
        {
            m_Network.Shutdown();
            GUIPanels.Activate("HostOrJoin");
        }

        if (GUI.Button(new Rect(10, 50, 150, 35), "Exit Game"))
        {
            Application.Quit();
        }
    }
}
