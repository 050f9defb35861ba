/*
 * Keeps a static registry of spinners by id and gives each spinner the same network view id on
 * every peer. SyncSpinners allocates one id per registered spinner, applies it locally and sends
 * it to the others. Clients apply the id to their spinner with the same local id, while the server
 * ignores its copy.
 */
using System.Collections.Generic;
using UnityEngine;
using NetworkingShim;

public class SpinnerManager : MonoBehaviour
{
    private static Dictionary<int, SpinnerSync> s_Spinners;
    private static SpinnerManager s_Instance;

    private NetworkView m_NetView;

    private void Awake()
    {
        s_Instance = this;
        s_Spinners = null;   // A level loaded again registers its spinners afresh.

        if (m_NetView == null) { m_NetView = GetComponent<NetworkView>(); }
    }

    public static void Register(int id, SpinnerSync c)
    {
        if (s_Spinners == null) { s_Spinners = new Dictionary<int, SpinnerSync>(); }

        // Add throws on a duplicate id, so each spinner in a level needs its own localId.
        s_Spinners.Add(id, c);
    }

    public void SyncSpinners()
    {
        // Needs at least one registered spinner, since only Register creates the dictionary.
        foreach (var e in s_Spinners)
        {
            int id = e.Key;
            NetworkViewID netId = Network.AllocateViewID();

            LocalSyncSpinner(id, netId);
            m_NetView.RPC("RPC_SyncSpinner", RPCMode.Others, id, netId);
        }
    }

    [RPC]
    void RPC_SyncSpinner(int id, NetworkViewID netId)
    {
        if (Network.isServer) { return; }   //Don't call on server
        LocalSyncSpinner(id, netId);
    }

    private void LocalSyncSpinner(int id, NetworkViewID netId)
    {
        if (s_Spinners == null) { return; }

        SpinnerSync ss = null;
        if (s_Spinners.TryGetValue(id, out ss))
        {
            NetworkView nv = ss.GetComponent<NetworkView>();
            nv.viewID = netId;
            nv.enabled = true;
        }
    }

}
