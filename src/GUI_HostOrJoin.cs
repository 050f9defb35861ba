/*
 * Front panel whose Host Game and Join Game buttons switch to the HostSetup or HostBrowser panel
 * through GUIPanels.
 */
using UnityEngine;

public class GUI_HostOrJoin : MonoBehaviour
{
    private string m_HostGameClicked    = "HostSetup";
    private string m_JoinGameClicked    = "HostBrowser";

    void Awake()
    {
        GUIPanels.Register(this, "HostOrJoin");
    }

    void OnEnable()
    {
        string result = "";
        // The host_or_join value is lowercased, so "Join" also skips ahead. Any other value, or a
        // missing key, leaves this panel showing, and every OnEnable repeats the check.
        if (Launch.Config.TryGetValue("host_or_join", out result))
        {
            result = result.ToLower();
            if (result == "host")
            {
                GUIPanels.Activate(m_HostGameClicked);
                return;
            }
            else if (result == "join")
            {
                GUIPanels.Activate(m_JoinGameClicked);
                return;
            }
        }
    }

    void OnGUI()
    {
        if (GUI.Button(new Rect(10, 10, 150, 35), "Host Game"))
        {
            GUIPanels.Activate(m_HostGameClicked);
        }
        if (GUI.Button(new Rect(10, 50, 150, 35), "Join Game"))
        {
            GUIPanels.Activate(m_JoinGameClicked);
        }
    }
}
