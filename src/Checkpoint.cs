/*
 * When a player's collider enters this trigger, the SpawnPoint assigned here becomes that player's
 * respawn point, and other objects are ignored.
 */
using UnityEngine;

public class Checkpoint : MonoBehaviour {
  public SpawnPoint m_SpawnPoint;

  void OnTriggerEnter(Collider c) {
    PlayerController pc = PlayerController.Fetch(c.gameObject);

    if (pc == null) {
      return;
    } //endif player wasn't caught

    pc.SetSpawnPoint(m_SpawnPoint);
  } //end OnTriggerEnter
}
