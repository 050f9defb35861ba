// Avatar Container for our spawned objects.

using UnityEngine;

public class Avatar : MonoBehaviour {
  PlayerController m_PlayerController;

  void SetSpawnPoint(SpawnPoint s) {
  }
}
