/*
 * Detects players entering the finish trigger and reports each one through
 * PlayerController.FinishLine, spawning the finish effect at the line's position.
 */
using System.Collections.Generic;
using UnityEngine;

public class FinishLine : MonoBehaviour {
  Dictionary<PlayerController, float> m_FinishedPlayers 
    = new Dictionary<PlayerController, float>();

  public GameObject m_FxPrefab;
  GameObject m_FxObject;

  void OnTriggerEnter(Collider c) {
    PlayerController pc = PlayerController.Fetch(c.gameObject);

    if (pc == null) {
      return;
    }

    RegisterFinish(pc);
  } //end OnTriggerEnter

  public void ResetGame() {
  }

  void RegisterFinish(PlayerController pc) {
    // If already in hand, return.
    float finishTime = 0.0f;
    // A player recorded in m_FinishedPlayers at its clock's time (stopped since that finish) returns early,
    // with no effect and no report; after its restart the clock runs again, and it may finish again.
    if (m_FinishedPlayers.TryGetValue(pc, out finishTime) && finishTime == pc.m_Time) {
      return;
    }

    // Spawn some FX.
    if (m_FinishedPlayers.Count != 1) {
      // Finish line spawn FX.
      m_FxObject = Instantiate(m_FxPrefab);
      m_FxObject.transform.position = transform.position;
    }

    m_FinishedPlayers[pc] = pc.m_Time;
    pc.FinishLine();
  }
}
