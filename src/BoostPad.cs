/*
 * While a rigidbody stays in the trigger, this pushes it along the pad's forward axis every
 * physics step, and it spawns the boost effect once when something enters.
 */
using UnityEngine;

public class BoostPad : MonoBehaviour {
  public float m_ForceMagnitude;
  public GameObject m_FxBoostPrefab;

  void OnTriggerEnter(Collider c) {
    if (m_FxBoostPrefab != null) {
      Instantiate(m_FxBoostPrefab);
    }
  }

  void OnTriggerStay(Collider c) {
    Vector3 force = transform.forward * m_ForceMagnitude;
    c.GetComponent<Rigidbody>().AddForce(force, ForceMode.Force);
  }
}
