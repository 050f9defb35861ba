/*
 * Creates player controllers and chooses the spawn set for the player count. Init() sets up one
 * offline player at index 0 and creates its controller at once. Init(JSONNode) reads the player
 * count and finds this peer's entry by matching ip and port, but only records it.
 * ServerSyncPlayerControllers then makes each peer, through an RPC, create the controller for its
 * own player. Each such controller gets a newly allocated view id, which is sent to the other
 * peers so they build a remote controller holding the same id.
 */
using SimpleJSON;
using NetworkingShim;
using UnityEngine;

public class PlayerManager_Marbles : MonoBehaviour
{
    public GameObject   m_PlayerControllerPrefab;
    public GameObject   m_PlayerRemotePrefab;
    public Transform    m_SpawnRoot;

    /// <summary>
    /// Indexed by player count minus one: two players use m_SpawnSets[1].
    /// </summary>
    public GameObject[] m_SpawnSets;
    /// <summary>
    /// Colours and textures are indexed by player index and need an entry for each player.
    /// </summary>
    public Color[]      m_PlayerColors;
    public Texture2D[]  m_PlayerTextures;

    private int         m_LocalPlayerIndex;
    private int         m_NumPlayers;

    public GameObject[] m_PlayerControllers;

    private NetworkView m_NetView;

    private void Awake()
    {
        if (m_NetView == null) { m_NetView = GetComponent<NetworkView>(); }
    }

    public bool Init()
    {
        if (m_PlayerControllerPrefab == null) { return false; }

        m_LocalPlayerIndex  = 0;
        m_NumPlayers        = 1;
        m_PlayerControllers = new GameObject[m_NumPlayers];

        // Disable Spawn Points...
        for (int i = 0; i < m_SpawnSets.Length; ++i)
        {
            m_SpawnSets[i].SetActive(false);
        }
        // ...Enable correct Spawn Points based on player count
        m_SpawnSets[m_NumPlayers - 1].SetActive(true);

        for (int i = 0; i < m_NumPlayers; ++i)
        {
            CreatePlayerController(i);
        }

        return true;
    }

    public bool Init(JSONNode gameConfig)
    {
        if (m_PlayerControllerPrefab == null) { return false; }
        if (m_PlayerRemotePrefab == null) { return false; }

        // Expects playerCount plus a players array whose entries hold networkPlayer.ip and
        // networkPlayer.port.
        int numPlayers = gameConfig["playerCount"].AsInt;

        int localPlayer = -1;
        JSONArray players = gameConfig["players"].AsArray;
        for (int i = 0; i < players.Count; ++i)
        {
            JSONNode p = players[i]["networkPlayer"];
            string ip = p["ip"].Value;
            int port = p["port"].AsInt;

            // If this peer matches players[1], the local index becomes 1; with no match it stays
            // -1.
            if (ip == Network.player.ipAddress && port == Network.player.port)
            {
                localPlayer = i;
                break;
            }
        }

        Debug.Log("PlayerManager.Init() = " + localPlayer + ", " + numPlayers);

        m_LocalPlayerIndex = localPlayer;
        m_NumPlayers = numPlayers;
        m_PlayerControllers = new GameObject[numPlayers];

        // Disable Spawn Points...
        for (int i = 0; i < m_SpawnSets.Length; ++i)
        {
            m_SpawnSets[i].SetActive(false);
        }
        // ...Enable correct Spawn Points based on player count
        m_SpawnSets[numPlayers - 1].SetActive(true);

        return true;
    }

    public void ServerSyncPlayerControllers()
    {
        LocalSyncPlayerControllers();
        // The server creates its own player first, then each other peer does the same for its own.
        m_NetView.RPC("RPC_SyncPlayerControllers", RPCMode.Others);
    }

    [RPC]
    void RPC_SyncPlayerControllers()
    {
        LocalSyncPlayerControllers();
    }

    void LocalSyncPlayerControllers()
    {
        // A peer with no entry in the game config has no player of its own.
        if (m_LocalPlayerIndex < 0) { return; }
        CreatePlayerController(m_LocalPlayerIndex);
    }

    bool CreatePlayerController(int playerIndex)
    {
        Debug.Log("CreatePlayerController: " + playerIndex);

        GameObject playerObject = GameObject.Instantiate(m_PlayerControllerPrefab);
        playerObject.transform.parent = m_SpawnRoot;
        playerObject.transform.localPosition = Vector3.up * 1000.0f;

        PlayerController playerController = playerObject.GetComponentsInChildren<PlayerController>(true)[0];
        PlayerCamera playerCamera = playerObject.GetComponentsInChildren<PlayerCamera>(true)[0];

        // Find approriate spawn point...
        SpawnPoint spawnPoint = null;
        // Only points in the active set for this player count are searched. If several carry this
        // index the last one wins; if none does, the starting spawn point stays null and Spawn
        // keeps returning early.
        SpawnPoint[] spawnPointArray = m_SpawnSets[m_NumPlayers - 1].GetComponentsInChildren<SpawnPoint>();
        foreach (var sPoint in spawnPointArray)
        {
            if (sPoint.m_PlayerIndex == playerIndex) { spawnPoint = sPoint; }
        }

        // Index, colour, texture and spawn point are set before the PostAwake broadcast below,
        // which registers the controller under this index.
        playerController.m_PlayerIndex.m_Index = playerIndex;
        playerController.m_PlayerColor = m_PlayerColors[playerIndex];
        playerController.m_PlayerTexture = m_PlayerTextures[playerIndex];
        playerController.m_StartingSpawnPoint = spawnPoint;

        // Generate and assign net id.
        NetworkViewID allocatedId = NetworkViewID.unassigned;
        if (Game_Marbles.IsNetworked())
        {
            // The same id goes to this controller's view and, through the RPC below, to the remote
            // controllers on other peers, so both ends share one view id.
            allocatedId = Network.AllocateViewID();
            NetworkView nv = playerController.GetComponent<NetworkView>();
            nv.viewID = allocatedId;
            nv.enabled = true;
        }

        // Local setup of controller stuff
        playerController.BroadcastMessage("PostAwake", SendMessageOptions.DontRequireReceiver);

        // Every networked peer has the other peers make a remote controller for its player.
        if (Game_Marbles.IsNetworked())
        {
            m_NetView.RPC("RPC_CreateRemoteController", RPCMode.Others, playerIndex, allocatedId);
        }

        return true;
    }

    [RPC]
    void RPC_CreateRemoteController(int playerIndex, NetworkViewID netId)
    {
        Debug.Log("RPC_CreateRemoteController: " + playerIndex);

        GameObject playerObject = GameObject.Instantiate(m_PlayerRemotePrefab);
        playerObject.transform.parent = m_SpawnRoot;
        playerObject.transform.localPosition = Vector3.up * 1000.0f;

        NetworkView nv = playerObject.GetComponent<NetworkView>();
        nv.viewID = netId;
        nv.enabled = true;
    }
}
