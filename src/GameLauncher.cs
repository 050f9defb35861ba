/*
 * Loads the level named in a JSON game config on the server and every peer, collects each peer's
 * load result on the server, and starts the game once all are ready. ServerLoadScene loads locally
 * and sends RPC_LoadScene to the others. Each peer runs the COLaunchLevel coroutine and reports
 * through LoadSceneCallback: clients by RPC to the sender stored in m_Server, the server by a
 * direct call. When the ready count matches TINetwork's player count, ServerRunGame sends one
 * allocated view ID to all peers. Each peer then hands the config and ID to an entrypoint object
 * found by message broadcast.
 */
using SimpleJSON;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameLauncher : MonoBehaviour {
    public delegate void LaunchStatusCallback(bool success, object userData);

    private enum LoadingState : int {
        Invalid = -1,
        Failed = 0,
        LoadLevelStart,
        LoadingLevel,
        InitLevel,
        LoadFinished,
    }

    private TINetwork                           m_Network;
    private NetworkingShim.NetworkView          m_NetView;
    /// <summary>
    /// Filled only on the server, and emptied at the start of each load and each run.
    /// </summary>
    private List<NetworkingShim.NetworkPlayer>  m_ReadyPlayers = new List<NetworkingShim.NetworkPlayer>();
    public AsyncOperation                       m_AsyncLoadingObject;
    private IEnumerable                         m_LoadingCoroutine;
    private JSONNode                            m_GameConfig;
    private int                                 m_NumPlayers;
    private NetworkingShim.NetworkPlayer        m_Server;
    private static GameObject                   s_Entrypoint;

    void Awake() {
        if (m_Network == null)
            m_Network = GetComponent<TINetwork>();

        if (m_NetView == null)
            m_NetView = GetComponent<NetworkingShim.NetworkView>();
    }

    /// <summary>
    /// Steps through one state per frame and yields until end of frame after each. LoadLevelStart
    /// starts the async load, LoadingLevel polls it, and LoadFinished or Failed reports to cb and
    /// ends the coroutine.
    /// </summary>
    private IEnumerator COLaunchLevel(LaunchStatusCallback cb, object userData) {
        LoadingState loadState = LoadingState.LoadLevelStart;
        while (true) {
            switch (loadState) {
            case LoadingState.Failed:
                Debug.Log(LoadingState.Failed.ToString());
                cb(false, userData);
                yield break;
            case LoadingState.LoadLevelStart:
                Debug.Log(LoadingState.LoadLevelStart.ToString());
                // A non-null m_AsyncLoadingObject means a load is still running, so an overlapping
                // second load fails instead.
                if (m_AsyncLoadingObject != null) {
                    Debug.LogError("async object already exists");
                    loadState = LoadingState.Failed;
                    break;
                }

                string levelName = m_GameConfig["levelName"];
                m_AsyncLoadingObject = Application.LoadLevelAsync(levelName);
                if (m_AsyncLoadingObject == null) {
                    Debug.LogError("LoadLevelAsync failed");
                    loadState = LoadingState.Failed;
                    break;
                }

                loadState = LoadingState.LoadingLevel;
                break;
            case LoadingState.LoadingLevel:
                Debug.Log(LoadingState.LoadingLevel.ToString() + ": " + m_AsyncLoadingObject.progress * 100f + "%");

                if (m_AsyncLoadingObject.isDone) {
                    // Cleared once the load is done so the next LoadLevelStart passes the check
                    // above.
                    m_AsyncLoadingObject = null;
                    loadState = LoadingState.LoadFinished;
                }
                break;
            case LoadingState.LoadFinished:
                Debug.Log(LoadingState.LoadFinished.ToString());
                cb(true, userData);
                yield break;
            default:
                break;
            }

            yield return new WaitForEndOfFrame();
        }
    }

    public void ServerLoadScene(string configJson) {
        m_ReadyPlayers.Clear();
        LocalLoadScene(configJson);
        m_NetView.RPC("RPC_LoadScene", NetworkingShim.RPCMode.Others, configJson);
    }

    [NetworkingShim.RPC]
    private void RPC_LoadScene(string configJson, NetworkingShim.NetworkMessageInfo info) {
        m_Server = info.sender;
        LocalLoadScene(configJson);
    }

    private void LocalLoadScene(string configJson) {
        GUIPanels.Activate("GameLauncher");
        m_GameConfig = JSONNode.Parse(configJson);
        m_NumPlayers = m_GameConfig["playerCount"].AsInt;

        // The instance is passed as userData because LoadSceneCallback is static.
        StartCoroutine(COLaunchLevel(LoadSceneCallback, this));
    }

    private static void LoadSceneCallback(bool success, object userData) {
        Debug.Log("LevelLoadedServerResponse " + success);
        var self = (GameLauncher)userData;

        if (NetworkingShim.Network.isClient)    {
            self.m_NetView.RPC("RPC_LoadSceneResponse", self.m_Server, success);
        } else {
            self.LoadSceneResponse(success, NetworkingShim.Network.player);
        }
    }

    [NetworkingShim.RPC]
    private void RPC_LoadSceneResponse(bool status, NetworkingShim.NetworkMessageInfo info) {
        LoadSceneResponse(status, info.sender);
    }

    private void LoadSceneResponse(bool status, NetworkingShim.NetworkPlayer player) {
        Debug.Log("Player Ready: " + player.ipAddress + ":" + player.port);
        if (status)
        {
            m_ReadyPlayers.Add(player);
            // GetNumPlayers includes the server itself, so with one client the game starts after
            // two successful responses. Failed responses are only logged, and a repeated response
            // from one player counts twice.
            if (m_ReadyPlayers.Count == m_Network.GetNumPlayers())
            {
                ServerRunGame();
            }
        }
    }

    public void ServerRunGame() {
        m_ReadyPlayers.Clear();
        Debug.Log("Server says: RunGame");

        // One ID is allocated on the server and passed to every peer, so all peers run the game
        // with the same view ID.
        NetworkingShim.NetworkViewID id = NetworkingShim.Network.AllocateViewID();
        LocalRunGame(id);
        m_NetView.RPC("RPC_RunGame", NetworkingShim.RPCMode.Others, id);
    }

    [NetworkingShim.RPC]
    private void RPC_RunGame(NetworkingShim.NetworkViewID id) {
        LocalRunGame(id);
    }

    private void LocalRunGame(NetworkingShim.NetworkViewID id) {
        Debug.Log("RunGame!");
        Cursor.visible = false;

        var entrypoint = CacheAndGetEntrypoint();
        entrypoint.SendMessage("RunGame", new System.Object[] { m_GameConfig, id });
    }

    private GameObject CacheAndGetEntrypoint() {
        // Unity's == treats a destroyed object as null, so an entrypoint cached before it was
        // destroyed is queried again.
        if (s_Entrypoint == null) {
            var roots = FindObjectsOfType<GameObject>();
            foreach(var root in roots) {
                if (root.transform.parent == null) {
                    // BroadcastMessage is synchronous and reaches each root and all its children.
                    // s_Entrypoint is set only through ENTRYPOINT_RESPONSE, so if no receiver
                    // calls it during these broadcasts the method returns null.
                    root.BroadcastMessage("ENTRYPOINT_QUERY", gameObject, SendMessageOptions.DontRequireReceiver);
                }
            }
        }

        return s_Entrypoint;
    }

    private void ENTRYPOINT_RESPONSE(GameObject o) {
        s_Entrypoint = o;
    }
}
