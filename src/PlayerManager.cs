/*
 * Tracks one GameObject per player slot. Init sizes the slot array and stores the local slot and a
 * customising callback. RPC_SpawnNetworkPlayer builds a remote player at the sent pose, gives it
 * the sender's view id, runs the callback and fills the slot. DestroyPlayer clears the local slot
 * and asks the other peers to clear theirs through RPC_DestroyNetworkPlayer.
 */
using UnityEngine;

using NetworkingShim;

public class PlayerManager : MonoBehaviour {

	public GameObject m_LocalPlayerPrefab;
	public GameObject m_NetworkPlayerPrefab;

	public Transform m_SpawnRoot;

	public delegate void CustomizePlayerCallback(int index, GameObject player);
	CustomizePlayerCallback m_CustomizeCallback;

	public GameObject[] m_Players;

	NetworkViewID m_NetId;

	NetworkView m_NetView;

	int m_PlayerIndex = -1;

	void Awake() {
		if (m_NetView == null) {
			m_NetView = GetComponent<NetworkView>();
		}
	}

	public void Init(int playerIndex, int numPlayers, CustomizePlayerCallback callback)
    {
		m_Players = new GameObject[numPlayers];
		m_PlayerIndex = playerIndex;
		m_CustomizeCallback = callback;
	}

	public void SpawnPlayer()
    {
	}

	[RPC]
	void RPC_SpawnNetworkPlayer(int index, NetworkViewID netId, Vector3 pos, Quaternion rot)
    {
		Debug.Log( string.Format( "RPC_SpawnNetworkPlayer( {0}, {1}, {2}, {3} )", index, netId, pos, rot ) );

		// Slot numbers arrive from other peers, so invalid ones are dropped; with four slots, 4 or
		// -1 is refused, as is any index while the array is null.
		if (!IsValidPlayerIndex(index)) {
			return;
		}

		GameObject go = Instantiate(m_NetworkPlayerPrefab);
		go.name = string.Format("NetPlayer_{0}", index);
		go.transform.parent = m_SpawnRoot;
		go.transform.position = pos;
		go.transform.rotation = rot;
		
		// and finally ensure that the incoming netid is synced here, too
		go.GetComponent<NetworkView>().viewID = netId;

		if( m_CustomizeCallback != null) {
			m_CustomizeCallback.Invoke( index, go );
		}

		m_Players[ index ] = go;
	}

	void DestroyPlayer()
    {
		Debug.Log( string.Format("DestroyPlayer( {0} )", m_PlayerIndex) );
		// Uses the local slot, so Init must have run first; while m_PlayerIndex is still -1 this
		// array access throws.
		if (m_Players[m_PlayerIndex] != null) {
			Destroy(m_Players[m_PlayerIndex]);
			m_Players[m_PlayerIndex] = null;
		}

		m_NetView.RPC("RPC_DestroyNetworkPlayer", RPCMode.Others, (float)m_PlayerIndex);
	}

	[RPC]
	void RPC_DestroyNetworkPlayer(int index)
    {
		Debug.Log( string.Format("RPC_DestroyNetworkPlayer( {0} )", index) );

		if (!IsValidPlayerIndex(index)) {
			return;
		}

		if (m_Players[index] != null) {
			Destroy(m_Players[index]);
			m_Players[index] = null;
		}
	}

	bool IsValidPlayerIndex(int index)
    {
		return m_Players != null && index >= 0 && index < m_Players.Length;
	}
}
