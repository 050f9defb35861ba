/*
 * Destroys its object m_Timer seconds after Start, whatever happens meanwhile.
 */
using UnityEngine;

public class EmitterDestroy : MonoBehaviour {
  public float m_Timer = 1.0f;

  void Start() {
    Destroy(gameObject, m_Timer);
  }
}
