/*
 * Collectible coin that registers with CoinManager under localId and keeps its network view
 * dormant until an ID is assigned. When a player touches it, it adds one to that player's count,
 * spawns the capture effect at its position and removes itself.
 */
using UnityEngine;

public class Coin : MonoBehaviour {
  public int localId;
  NetworkingShim.NetworkView m_NetView = null;

  void Awake() {
    if (m_NetView == null) {
      // Check if it exists:
      NetworkingShim.NetworkView netView;
      // Synchronization is switched off here, and CoinManager.LocalSyncCoin later gives the view
      // its ID and enables it.
      if (TryGetComponent(out netView)) {
        m_NetView = netView;

        // Turn it off:
        m_NetView.stateSynchronization = NetworkingShim.NetworkStateSynchronization.Off;
        m_NetView.observed = null;
      } //endif already in hand
    } //endif netview wasn't already set ups
  }

  void Start() {
    // localId must be unique among coins, because the registry's Dictionary.Add throws on a
    // repeated key.
    CoinManager.Register(localId, this);
  }

  void Reset() {
  }

  void OnCollisionEnter(Collision c) {
    PlayerController pc = PlayerController.Fetch(c.gameObject);

    if (pc == null) {
      return;
    }

    // Increment our coin counter.
    pc.m_Coins++;

    // Spawn particle effect.
    GameObject preFab = CoinManager.GetFxCoinCapturePrefab();
    if (preFab != null) {
      GameObject fxCoinObj = Instantiate(preFab);
      fxCoinObj.transform.position = transform.position;
    }

    // Destroy this coin instance.
    if (Game_Marbles.IsNetworked()) {
      NetworkingShim.Network.RemoveRPCs(m_NetView.viewID);
      NetworkingShim.Network.Destroy(m_NetView.viewID);
    } else {
      Destroy(gameObject);
    } // endif offline
  }
}
