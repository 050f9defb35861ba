/*
 * Wraps NetworkingShim.Network for starting a server or connecting to one, and keeps the player
 * list and a HostData for the current session. ConnectToHost sets m_ConnectingHost, which becomes
 * m_ConnectedHost once connected. A server builds its own HostData when initialised and adds
 * itself as a player. Player and disconnect events update the list and raise the CB delegates.
 * Shutdown, which also runs on disable, disconnects and clears all session state.
 */
using System.Collections.Generic;
using UnityEngine;

public class TINetwork : MonoBehaviour
{
    public delegate void PlayerChangeDelegate(NetworkingShim.NetworkPlayer p);
    public delegate void DisconnectedDelegate();

    public string   m_GameType                      = "[TI]MyGame";
    public string   m_GameName                      = "Foobar's Game";
    public string   m_GameComment                   = "Hello World!";
    public int      m_GamePort                      = 19510;
    public bool     m_UsingNAT                      = true;
    public string   m_Password                      = "";
    public int      m_PlayerLimit                   = 2;
    public float    m_SendRate                      = 200f;
    private NetworkingShim.NetworkView    m_NetView = null;

    private NetworkingShim.HostData       m_ConnectedHost     = null;
    private NetworkingShim.HostData       m_ConnectingHost    = null;

    private List<NetworkingShim.NetworkPlayer> m_Players = new List<NetworkingShim.NetworkPlayer>();

    public PlayerChangeDelegate CBPlayerAdded;
    public PlayerChangeDelegate CBPlayerRemoved;
    public DisconnectedDelegate CBDisconnected;

    void Awake()
    {
        // Passing the component keeps its whole GameObject across scene loads, so the session and
        // player list survive level changes.
        DontDestroyOnLoad(this);
        if (m_NetView == null)
            m_NetView = GetComponent<NetworkingShim.NetworkView>();

        // Automatic state synchronisation is turned off with no observed component, and
        // OnSerializeNetworkView writes nothing.
        m_NetView.stateSynchronization = NetworkingShim.NetworkStateSynchronization.Off;
        m_NetView.observed = null;
    }

    void OnEnable()
    {
        
    }

    void Update()
    {
    }

    void OnDisable()
    {
        Shutdown();
    }

    void OnPlayerConnected(NetworkingShim.NetworkPlayer player)
    {
        m_Players.Add(player);

        if (CBPlayerAdded != null)
            CBPlayerAdded(player);
    }

    void OnPlayerDisconnected(NetworkingShim.NetworkPlayer player) {
        m_Players.Remove(player);

        if (CBPlayerRemoved != null)
            CBPlayerRemoved(player);
    }

    void OnSerializeNetworkView(NetworkingShim.BitStream stream, NetworkingShim.NetworkMessageInfo info) { }

    void OnConnectedToServer()
    {
        NetworkingShim.Network.minimumAllocatableViewIDs = 500;
        m_ConnectedHost = m_ConnectingHost;
        m_ConnectingHost = null;
    }

    void OnDisconnectedFromServer()
    {
        // The callback runs before the list is cleared, so handlers still see the players of the
        // ended session.
        if (CBDisconnected != null)
            CBDisconnected();

        m_Players.Clear();
    }

    void OnFailedToConnect()
    {
        m_ConnectingHost = null;
    }

    void OnServerInitialized()
    {
        m_ConnectedHost = new NetworkingShim.HostData();
        m_ConnectedHost.comment = m_GameComment;
        // Read before the server adds itself below, so it holds the count from before that add,
        // which is 0 after Shutdown.
        m_ConnectedHost.connectedPlayers = m_Players.Count;
        m_ConnectedHost.gameName = m_GameName;
        m_ConnectedHost.gameType = m_GameType;
        m_ConnectedHost.ip = new string[] { NetworkingShim.Network.player.ipAddress };
        m_ConnectedHost.passwordProtected = IsPasswordProtected();
        m_ConnectedHost.playerLimit = m_PlayerLimit;
        m_ConnectedHost.port = m_GamePort;
        m_ConnectedHost.useNat = m_UsingNAT;

        NetworkingShim.Network.minimumAllocatableViewIDs = 500;
        NetworkingShim.Network.sendRate = m_SendRate;

        // The server counts itself, which GameLauncher relies on when comparing ready players with
        // GetNumPlayers.
        m_Players.Add(NetworkingShim.Network.player);
    }

    public bool StartServer() {

        // A peer already connected as a client cannot host. Any error from InitializeServer is
        // logged and reported as false.
        if (NetworkingShim.Network.isClient) {
            Debug.LogError("Attempting to start server while client");
			return false;
        }
        NetworkingShim.NetworkConnectionError e = NetworkingShim.Network.InitializeServer(m_PlayerLimit, m_GamePort, m_UsingNAT);
		if (e != NetworkingShim.NetworkConnectionError.NoError) {
			Debug.LogError("Failed to start server: " + e);
			return false;
		}
        return true;
    }

    public bool IsPasswordProtected()
    {
        // An empty password means the game is not password protected.
        return m_Password != "";
    }
    
    public bool ConnectToHost(NetworkingShim.HostData host) {

        if (NetworkingShim.Network.isServer) {
			Debug.LogError("Attempting to connect while client");
			return false;
        }

        // Stored before Connect so that OnConnectedToServer can promote it to m_ConnectedHost. A
        // failed Connect leaves it set until OnFailedToConnect or Shutdown.
        m_ConnectingHost = host;
		NetworkingShim.NetworkConnectionError e = NetworkingShim.Network.Connect(host.ip[0], host.port);
		if (e != NetworkingShim.NetworkConnectionError.NoError) {
			Debug.LogError("Network.Connect: " + e);
			return false;
        }
        // The send rate is applied only after Connect reports no error.
        NetworkingShim.Network.sendRate = m_SendRate;
		return true;
    }

    public void Shutdown()
    {
        NetworkingShim.Network.Disconnect(10000);
        m_ConnectedHost = null;
        m_ConnectingHost = null;
        m_Players.Clear();
    }

    public NetworkingShim.HostData GetConnectedHost() {
        return m_ConnectedHost;
    }

    public NetworkingShim.NetworkPlayer[] GetPlayers() {
        // ToArray returns a copy, so callers cannot change m_Players.
        return m_Players.ToArray();
    }

    public int GetNumPlayers() {
        return m_Players.Count;
    }
}
