/*
 * While a collider with a rigidbody (its own or a parent's) stays in the trigger, this pushes the
 * body along the pad's forward axis every physics step, and it spawns the boost effect at the pad
 * once when something enters.
 */
using UnityEngine;

public class BoostPad : MonoBehaviour {
  public float m_ForceMagnitude;
  public GameObject m_FxBoostPrefab;

  void OnTriggerEnter(Collider c) {
    if (m_FxBoostPrefab != null) {
      Instantiate(m_FxBoostPrefab).transform.position = transform.position;
    }
  }

  void OnTriggerStay(Collider c) {
    Vector3 force = transform.forward * m_ForceMagnitude;
    if (c.attachedRigidbody != null) {
      c.attachedRigidbody.AddForce(force, ForceMode.Force);
    }
  }
}
