/*
 * Keeps a static map from coin ID to Coin and assigns network view IDs. SyncCoins allocates one ID
 * per coin, applies it locally and sends it to the other peers by RPC, and clients apply it the
 * same way. Coins reach the capture effect prefab through the last CoinManager to run Awake.
 */
using System.Collections.Generic;
using UnityEngine;

public class CoinManager : MonoBehaviour {
  static Dictionary<int, Coin> s_Coins;

  static CoinManager s_Instance;
  NetworkingShim.NetworkView m_NetView;

  public GameObject m_FxCoinCapturePrefab;

  void Awake() {
    s_Instance = this;
    // A level loaded again registers its coins afresh.
    s_Coins = null;

    if (m_NetView == null) {
      m_NetView = GetComponent<NetworkingShim.NetworkView>();
    }
  }

  public static void Register(int id, Coin c) {
    if (s_Coins == null) {
      s_Coins = new Dictionary<int, Coin>();
    }

    s_Coins.Add(id, c);
  }

  public void SyncCoins() {
    foreach (KeyValuePair<int, Coin> kvp in s_Coins) {
      int id = kvp.Key;

      NetworkingShim.NetworkViewID viewId = NetworkingShim.Network.AllocateViewID();
      LocalSyncCoin(id, viewId);

      m_NetView.RPC("RPC_SyncCoin", NetworkingShim.RPCMode.Others, id, viewId);
    }
  }

  [NetworkingShim.RPC]
  void RPC_SyncCoin(int id, NetworkingShim.NetworkViewID netId) {
    // Only non-server peers apply a received ID.
    if (NetworkingShim.Network.isServer) {
      return;
    }

    LocalSyncCoin(id, netId);
  }

  void LocalSyncCoin(int id, NetworkingShim.NetworkViewID netId) {
    if (s_Coins == null) {
      return;
    }

    Coin c = null;
    // An ID with no coin registered on this peer is ignored.
    if (s_Coins.TryGetValue(id, out c)) {
      NetworkingShim.NetworkView netView = c.GetComponent<NetworkingShim.NetworkView>();
      netView.viewID = netId;
      netView.enabled = true;
    }
  }

  public static GameObject GetFxCoinCapturePrefab() {
    return s_Instance.m_FxCoinCapturePrefab;
  }
} //end class CoinManager
