using NetworkingShim;
using UnityEngine;

public class PlayerControllerRemote : MonoBehaviour
{
    private NetworkView m_NetView;

    public GameObject m_RemoteProxyPrefab;
    
    [RPC]
    void RPC_SpawnNetworkProxyPlayer(int id, NetworkViewID netId, Vector3 position, Quaternion rotation)
    {
        GameObject proxyPlayer = GameObject.Instantiate(m_RemoteProxyPrefab);
        proxyPlayer.transform.position = position;
        proxyPlayer.transform.rotation = rotation;

        // Id 0 gives RemoteAvatar_1.
        proxyPlayer.name = "RemoteAvatar_" + (id + 1);

        PlayerIndexer pi = proxyPlayer.GetComponent<PlayerIndexer>();
        pi.m_Index = id;

        NetworkView nv = proxyPlayer.GetComponent<NetworkView>();
        // Taking the sender's view id ties this proxy to the avatar the sender spawned.
        nv.viewID = netId;
        nv.enabled = true;

        proxyPlayer.GetComponent<Rigidbody>().useGravity = false;
    }
}
