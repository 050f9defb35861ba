/*
 * Runs one local player. A static registry maps each player index to its controller, and the
 * controller spawns, times, kills and restarts that player's avatar. PlayerManager_Marbles sets
 * the index and network id and then broadcasts PostAwake, which registers the controller.
 * StartGame raises m_Respawn so that Update asks the spawn point for an avatar, and
 * SpawnedCallback wires that avatar up. Dying, pressing START or finishing all lead back through
 * m_Respawn to a new spawn, while EndGame and ResetGame forward messages to the TIFSM components
 * on the same object.
 */
using NetworkingShim;
using System;
using System.Collections.Generic;
using UnityEngine;

public class PlayerController : MonoBehaviour
{
    public PlayerIndexer    m_PlayerIndex;
    public MarbleMovement   m_Movement;

    public PlayerCamera     m_PlayerCamera;
    public HUDLayers        m_PlayerHud;

    private NetworkView     m_NetView;

    public GameObject       m_SpawnedAvatarObject;

    public string           m_PlayerName;
    public Color            m_PlayerColor;
    public Texture2D        m_PlayerTexture;

    public GameObject       m_AvatarPrefab;
    public SpawnPoint       m_StartingSpawnPoint;

    public GameObject       m_FxAvatarDeathPrefab;
    public GameObject       m_FxAvatarRevivePrefab;

    /// <summary>
    /// Restart puts the coin count back to this starting value.
    /// </summary>
    public int              m_Coins = 100;

    private NetworkViewID   m_AvatarNetId;

    //Timing
    public float            m_Time = 0.00f;

    private SpawnPoint      m_ActualSpawnPoint;
    private bool            m_Respawn = false;

    /// <summary>
    /// Set when an avatar is killed and copied to the next avatar's CoinPouch; Restart clears it so
    /// a restarted run spawns without the penalty.
    /// </summary>
    private bool            m_TriggerCoinPenalty;
    /// <summary>
    /// Shared by all controllers and keyed by player index; created on first use by Register or
    /// Fetch.
    /// </summary>
    private static Dictionary<int, PlayerController> s_PlayerControllers = null;

    private bool            m_Finished;
    /// <summary>
    /// Held so Spawn can stop a pending delayed restart.
    /// </summary>
    private System.Collections.IEnumerator restartDelay;


    static void Register(PlayerController player)
    {
        if (s_PlayerControllers == null) { s_PlayerControllers = new Dictionary<int, PlayerController>(); }

        if (player.TryGetComponent(out PlayerIndexer pi))
        {
            // A second controller with the same index replaces the first; a player without a
            // PlayerIndexer is not registered.
            s_PlayerControllers[pi.m_Index] = player;
        }
    }

    public static PlayerController Fetch(GameObject o)
    {
        // SpawnedCallback copies the controller's index onto the avatar's PlayerIndexer, so
        // passing an avatar object here also finds its controller.
        PlayerIndexer pi = o.GetComponent<PlayerIndexer>();
        if (pi == null) { return null; }

        return PlayerController.Fetch(pi.m_Index);
    }

    public static PlayerController Fetch(int index)
    {
        if (s_PlayerControllers == null) { s_PlayerControllers = new Dictionary<int, PlayerController>(); }

        PlayerController p = null;
        // Leaves p null when the index is not registered.
        s_PlayerControllers.TryGetValue(index, out p);

        return p;
    }

    private void Awake()
    {
        // Search local controller info...
        if (m_PlayerIndex == null) { m_PlayerIndex = GetComponent<PlayerIndexer>(); }
        if (m_Movement == null) { m_Movement = GetComponent<MarbleMovement>(); }

        // Takes the first match, inactive children included.
        PlayerCamera[] playerCams = GetComponentsInChildren<PlayerCamera>(true);
        if (playerCams.Length > 0) { m_PlayerCamera = playerCams[0]; }

        HUDLayers[] hudArray = GetComponentsInChildren<HUDLayers>(true);
        if (hudArray.Length > 0) { m_PlayerHud = hudArray[0]; }

        if (m_NetView == null) { m_NetView = GetComponent<NetworkView>(); }
    }

    void PostAwake()
    {
        // Called after networking info has been set
        Register(this);
        // Index 0 gives the name Player_1; the index must already be set, since Register above
        // keyed the controller by it.
        m_PlayerName = string.Format("Player_{0}", m_PlayerIndex.m_Index + 1);

        m_ActualSpawnPoint = m_StartingSpawnPoint;
    }

    void Update()
    {
        // Spawn leaves m_Respawn set when there is no spawn point, so this retries every frame
        // until one is given.
        if (m_SpawnedAvatarObject == null && m_Respawn == true)
        {
            Spawn();
        }

        if (m_SpawnedAvatarObject != null && !m_Finished) { m_Time += Time.deltaTime; }

        // Input devices are matched to players by index; a player with no device at that index
        // gets no START check.
        if (m_PlayerIndex.m_Index < InControl.InputManager.Devices.Count)
        {
            InControl.InputDevice input = InControl.InputManager.Devices[m_PlayerIndex.m_Index];

            // START only restarts while an avatar is alive, since Restart kills the current avatar
            // first.
            if (input != null && input.Buttons[(int)MarbleMovement.ButtonId.START].WasPressed && m_SpawnedAvatarObject != null)
            {
                Restart();
            }
        }
    }

    private void Restart()
    {
        m_Finished = false;
        // KillAvatar needs a live avatar and raises m_Respawn, so the next Update spawns at the
        // starting point set below.
        KillAvatar();

        m_ActualSpawnPoint = m_StartingSpawnPoint;
        m_Respawn = true;
        m_Coins = 100;
        m_TriggerCoinPenalty = false;
        m_Time = 0.0f;

        // Re-enables the movement that FinishLine turned off.
        m_Movement.enabled = true;
    }

    public void Spawn()
    {
        // Returning here keeps m_Respawn set, so Update keeps calling Spawn.
        if (m_ActualSpawnPoint == null) { return; }

        m_ActualSpawnPoint.QueueSpawn(
                m_AvatarPrefab,
                SpawnedCallback,
                this);
        
        m_Respawn = false;
        // A respawn cancels any delayed restart still pending from FinishLine: pressing START
        // during the 10 s wait restarts once, not twice.
        if (restartDelay != null) { StopCoroutine(restartDelay); }
    }

    static void SpawnedCallback(GameObject spawnedObject, object userData)
    {
        if (spawnedObject == null) { return; }

        // userData is the controller that passed itself to QueueSpawn in Spawn.
        PlayerController pc = (PlayerController)userData;
        if (pc == null) { return; }

        spawnedObject.name = string.Format("{0}_Avatar", pc.m_PlayerName);

        // Set player index
        PlayerIndexer pi = spawnedObject.GetComponent<PlayerIndexer>();
        // Set before the PostAwake broadcast below, so the avatar's components already have their
        // index when it arrives.
        pi.m_Index = pc.m_PlayerIndex.m_Index;
        if (spawnedObject.TryGetComponent(out CoinPouch pouch)) { pouch.m_CoinPenalty = pc.m_TriggerCoinPenalty; }

        // Setup network ids
        if (spawnedObject.TryGetComponent(out NetworkView nv))
        {
            // Uses the id allocated in StartGame; offline it keeps its default value.
            nv.viewID = pc.m_AvatarNetId;
            nv.enabled = true;
        }

        // PostAwake call once has bee properly setup
        spawnedObject.BroadcastMessage("PostAwake", SendMessageOptions.DontRequireReceiver);

        // From here Update's timer runs for this player.
        pc.m_SpawnedAvatarObject = spawnedObject;

        // Spawn revive marble fx
        if (pc.m_FxAvatarRevivePrefab != null)
        {
            GameObject FXObject = GameObject.Instantiate(pc.m_FxAvatarRevivePrefab);
            FXObject.transform.position = spawnedObject.transform.position;
        }

        // Tell clients to spawn marble on their side.
        if (Game_Marbles.IsNetworked())
        {
            // Peers receive the index, view id, position and rotation; PlayerControllerRemote has
            // the handler of this name that builds the proxy.
            pc.m_NetView.RPC(
                "RPC_SpawnNetworkProxyPlayer",
                RPCMode.Others,
                pi.m_Index,
                pc.m_AvatarNetId,
                spawnedObject.transform.position,
                spawnedObject.transform.rotation);
        }
    }

    [RPC]
    void RPC_SpawnNetworkProxyPlayer(int index, NetworkViewID netId, Vector3 pos, Quaternion rot)
    {
        // A local controller only sends this RPC; receiving it here logs an error.
        Debug.LogError("THIS SHOULD NOT BE CALLED!!!!");
    }

    public void SetSpawnPoint(SpawnPoint point)
    {
        // Later respawns use this point until Restart or ResetSpawn returns to the starting one.
        m_ActualSpawnPoint = point;
    }

    public void ResetSpawn()
    {
        m_ActualSpawnPoint = m_StartingSpawnPoint;
    }

    public void StartGame()
    {
        // Update spawns the first avatar on a following frame.
        m_Respawn = true;

        if (Game_Marbles.IsNetworked() == true)
        {
            // Allocated once here and reused for every avatar this player spawns.
            m_AvatarNetId = Network.AllocateViewID();
        }
    }

    public void KillAvatar()
    {
        // Read by SpawnedCallback for the next avatar.
        m_TriggerCoinPenalty = true;
        // Spawn kill marble fx
        if (m_FxAvatarDeathPrefab != null)
        {
            GameObject FXObject = GameObject.Instantiate(m_FxAvatarDeathPrefab);
            // Needs a live avatar here and in both branches below.
            FXObject.transform.position = m_SpawnedAvatarObject.transform.position;
        }

        // If network, remove ALL RPCs being sent then destroy
        if (Game_Marbles.IsNetworked())
        {
            NetworkView removeView = m_SpawnedAvatarObject.GetComponent<NetworkView>();
            // RPCs sent for the avatar's view are removed before the avatar is destroyed across
            // the network.
            Network.RemoveRPCs(removeView.viewID);
            Network.Destroy(removeView.viewID);
            
        }
        else
        {
            GameObject.Destroy(m_SpawnedAvatarObject);
            m_SpawnedAvatarObject = null;
        }

        // Lets Update spawn a replacement.
        m_Respawn = true;
    }

    //==================================
    public void FinishLine()
    {
        m_Movement.enabled = false;
        // Velocity is zeroed and all constraints frozen so the avatar stops at the line.
        m_SpawnedAvatarObject.GetComponent<Rigidbody>().velocity = Vector3.zero;
        m_SpawnedAvatarObject.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeAll;

        // Call for restart.
        m_Finished = true;
        // After 10 s Restart runs, unless Spawn stops this coroutine first.
        restartDelay = CODelay(10.0f, Restart);
        StartCoroutine(restartDelay);
    }

    private delegate void DelayFunc();
    private System.Collections.IEnumerator CODelay(float delay, DelayFunc fn)
    {
        yield return new WaitForSeconds(delay);

        if (fn != null) { fn(); }
    }

    public void EndGame()
    {
        // Cleared first so no further avatar is spawned once the game has ended.
        m_Respawn = false;
        var tifsms = GetComponents<TIFSM>();
        foreach (var tifsm in tifsms)
        {
            // EndGame_TIFSM's WaitForEndGame state turns this message into the end screen.
            tifsm.ProcessMessage("EndGame");
        }
    }

    public void ResetGame()
    {
        // Only forwards the message; respawn state, coins and time are left as they are.
        foreach (var tifsm in GetComponents<TIFSM>()) { tifsm.ProcessMessage("ResetGame"); }
    }
}
