/*
 * Lobby panel, shown through GUIPanels under "GameLobby", that lists the connected players and
 * lets the server start the game. Its TINetwork, GameLauncher and PellaRenHostBroadcast come from
 * the same GameObject in Awake. While it is enabled on a server with a connected host, it
 * broadcasts "[CastNET]" followed by that host as JSON, and it stops broadcasting when disabled.
 * Start Game passes a JSON config string to GameLauncher.ServerLoadScene, and a network disconnect
 * switches to the HostOrJoin panel.
 */
using SimpleJSON;
using UnityEngine;

public class GUI_GameLobby : MonoBehaviour
{
    public string m_LevelName = "";
    private TINetwork m_Network;
    private GameLauncher m_GameLauncher;
    private PellaRenHostBroadcast m_HostBroadcast;

    void Awake()
    {
        GUIPanels.Register(this, "GameLobby");

        if (m_Network == null)
            m_Network = GetComponent<TINetwork>();

        if (m_GameLauncher == null)
            m_GameLauncher = GetComponent<GameLauncher>();

        if (m_HostBroadcast == null)
            m_HostBroadcast = GetComponent<PellaRenHostBroadcast>();

        // The handler is subscribed once, in Awake, so a disconnect still reaches it while the
        // panel is disabled.
        m_Network.CBDisconnected += OnNetworkDisconnected;
    }

    void OnEnable()
    {
        StartAnnouncing();
    }

    void OnServerInitialized()
    {
        // The server can come up after the panel was enabled. The enabled check keeps a hidden
        // lobby from announcing.
        if (enabled)
            StartAnnouncing();
    }

    void OnDisable()
    {
        m_HostBroadcast.StopBroadcast();
    }

    private void StartAnnouncing()
    {
        if (NetworkingShim.Network.isServer && m_Network.GetConnectedHost() != null)
        {
            m_HostBroadcast.StartBroadcast("[CastNET]" + PellaRen.PellaRenUtils.ToJson(m_Network.GetConnectedHost()));
        }
    }

    private void OnNetworkDisconnected()
    {
        GUIPanels.Activate("HostOrJoin");
    }

    void OnGUI()
    {
        int yPos = 10;
        NetworkingShim.NetworkPlayer[] players = m_Network.GetPlayers();
        for (int i = 0; i < players.Length; i++)
        {
            GUI.Label(new Rect(10, yPos, 265, 20), players[i].ipAddress + ":" + players[i].port);
            yPos += 25;
        }

        if (NetworkingShim.Network.isServer)
        {
            if (GUI.Button(new Rect(10, yPos, 150, 35), "Start Game"))
            {
                m_GameLauncher.ServerLoadScene(BuildGameConfig(players));
            }
        }
        else
        {
            GUI.Label(new Rect(10, yPos, 265, 20), "Waiting for the host to start the game...");
        }
    }

    /// <summary>
    /// For level "Arena" and two players this gives
    /// {"levelName":"Arena","playerCount":2,"players":[{"networkPlayer":{...}},{"networkPlayer":{...}}]},
    /// with each player's JSON nested as an object.
    /// </summary>
    private string BuildGameConfig(NetworkingShim.NetworkPlayer[] players)
    {
        JSONClass config = new JSONClass();
        config.Add("levelName", new JSONData(m_LevelName));
        config.Add("playerCount", new JSONData(players.Length));

        JSONArray playerArray = new JSONArray();
        for (int i = 0; i < players.Length; i++)
        {
            JSONClass player = new JSONClass();
            player.Add("networkPlayer", JSONNode.Parse(PellaRen.PellaRenUtils.ToJson(players[i])));
            playerArray.Add(player);
        }
        config.Add("players", playerArray);

        return config.ToString();
    }
}
