/*
 * Panel for starting a server. Its text fields edit the game name, comment and port stored on
 * TINetwork. A successful StartServer, from the button or from host_autoconfigure in
 * Launch.Config, switches to the GameLobby panel.
 */
using UnityEngine;

public class GUI_HostSetup : MonoBehaviour
{
    private TINetwork m_Network;
    private bool m_AutoConfigure = false;

    void Awake()
    {
        GUIPanels.Register(this, "HostSetup");
        if (m_Network == null)
            m_Network = GetComponent<TINetwork>();
    }

    void OnEnable()
    {
        string result = "";
        if (Launch.Config.TryGetValue("host_autoconfigure", out result))
        {
            result = result.ToLower();
            if (result == "true")
            {
                m_AutoConfigure = true;
            }
        }
    }

    void Update()
    {
        if (m_AutoConfigure)
        {
            // While m_AutoConfigure is true and the panel is enabled, StartServer is attempted
            // every frame until one call succeeds and the panel changes.
            if (m_Network.StartServer())
            {
                GUIPanels.Activate("GameLobby");
            }
        }
    }

    void OnGUI()
    {
        if (GUI.Button(new Rect(10, 10, 265, 35), "Start Server"))
        {
            if (m_Network.StartServer())
            {
                GUIPanels.Activate("GameLobby");
            }
            else
            {
                GUIPanels.Activate("HostOrJoin");
            }
        }

        GUI.Label(new Rect(10, 50, 60, 20), "Name:");
        m_Network.m_GameName = GUI.TextField(new Rect(75, 50, 200, 20), m_Network.m_GameName);

        GUI.Label(new Rect(10, 75, 60, 20), "Comment:");
        m_Network.m_GameComment = GUI.TextField(new Rect(75, 75, 200, 20), m_Network.m_GameComment);

        GUI.Label(new Rect(10, 100, 60, 20), "Port:");
        // int.TryParse writes 0 when parsing fails, so typing "19a" or clearing the field sets the
        // port to 0.
        int.TryParse(GUI.TextField(new Rect(75, 100, 200, 20), m_Network.m_GamePort.ToString()), out m_Network.m_GamePort);
    }
}
