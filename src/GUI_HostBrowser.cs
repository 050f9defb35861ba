/*
 * Lists hosts found by the sibling PellaRenHostDiscovery as one button each and connects TINetwork
 * to the clicked host. When client_autoconnect is true in Launch.Config, it connects to the first
 * host instead. Each Update replaces m_HostList with the discovery component's list, and OnGUI
 * draws from it. connectingIndex and connectedIndex track one pending and one live connection. The
 * connection callbacks move a host from connecting to connected and open the GameLobby panel, or
 * clear the index on failure or disconnect.
 */
using System.Collections.Generic;
using UnityEngine;

public class GUI_HostBrowser : MonoBehaviour
{
    /// <summary>
    /// Both indexes are positions in m_HostList, with -1 meaning none. If an earlier entry is
    /// removed from the list, they end up marking a different host.
    /// </summary>
    private int connectingIndex     = -1;
    private int connectedIndex      = -1;
    private PellaRenHostDiscovery m_HostDiscovery;
    private TINetwork m_Network;
    private GUI_GameLobby m_ServerLobby;
    private GUI_HostOrJoin m_HostOrJoin;
    private List<HostEntry> m_HostList;
    private bool m_AutoConnect = false;

    void Awake()
    {
        GUIPanels.Register(this, "HostBrowser");

        if (m_HostDiscovery == null)
            m_HostDiscovery = GetComponent<PellaRenHostDiscovery>();

        if (m_Network == null)
            m_Network = GetComponent<TINetwork>();

        if (m_ServerLobby == null)
            m_ServerLobby = GetComponent<GUI_GameLobby>();

        if (m_HostOrJoin == null)
            m_HostOrJoin = GetComponent<GUI_HostOrJoin>();

        // Created here so that an OnGUI call before the first Update iterates an empty list.
        m_HostList = new List<HostEntry>();
    }

    void OnEnable()
    {
        m_HostDiscovery.enabled = true;

        string result = "";
        if (Launch.Config.TryGetValue("client_autoconnect", out result))
        {
            result = result.ToLower();
            if (result == "true")
            {
                m_AutoConnect = true;
            }
        }
    }

    void Update()
    {
        m_HostList = m_HostDiscovery.GetHostList();

        // Auto-connect fires only while nothing is pending or connected. OnFailedToConnect resets
        // connectingIndex to -1, so a failed attempt is retried with host 0 on the next Update.
        if (m_AutoConnect && m_HostList.Count > 0 && connectingIndex == -1 && connectedIndex == -1)
        {
            connectingIndex = 0;
            m_Network.ConnectToHost(m_HostList[0].data);
        }
    }

    void OnDisable()
    {
        m_HostDiscovery.enabled = false;
    }

    void OnGUI()
    {
        int yPos = 10;
        if (GUI.Button(new Rect(520, yPos, 100, 35), "Disconnect"))
        {
            GUIPanels.Activate("HostOrJoin");
        }
        for (int i = 0; i < m_HostList.Count; i++)
        {
            HostEntry host = m_HostList[i];
            if (host == null)
                continue;

            Color prevColor = GUI.color;
            string ip = host.data.ip[0];
            if (connectingIndex == i)
            {
                GUI.color = Color.yellow;
                ip = "[" + ip + "]";
            }
            if (connectedIndex == i)
            {
                GUI.color = Color.green;
                ip = "[" + ip + "]";
            }
            if (GUI.Button(new Rect(10, yPos, 160, 35), ip))
            {
                // Clicking the host that is already connected disconnects instead of reconnecting.
                if (connectedIndex == i)
                {
                    m_Network.Shutdown();
                }
                else
                {
                    connectingIndex = i;
                    m_Network.ConnectToHost(m_HostList[i].data);
                }
            }
            yPos += 40;
            GUI.color = prevColor;
        }
    }

    void OnConnectedToServer()
    {
        connectedIndex = connectingIndex;
        connectingIndex = -1;
        GUIPanels.Activate("GameLobby");
    }

    void OnDisconnectedFromServer()
    {
        connectedIndex = -1;
    }

    void OnFailedToConnect()
    {
        connectingIndex = -1;
    }
}
