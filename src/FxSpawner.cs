/*
 * Spawns every prefab in m_FxPrefabs at one random point in a box, once per m_Interval seconds of
 * Game_Marbles.time, and destroys itself after m_Duration seconds. Spawned effects are parented to
 * it, so they go with it.
 */
using System;
using UnityEngine;

public class FxSpawner : MonoBehaviour {
  public float m_Duration;
  public float m_Interval;
  public GameObject[] m_FxPrefabs;
  public Vector3 m_BoxExtents;
  public Vector3 m_OrientationEulers;
  public bool m_RunInEdit;

  float m_DurationStartTime;
  float m_IntervalStartTime;

  void Start() {
    m_DurationStartTime = Game_Marbles.time;
    m_IntervalStartTime = m_DurationStartTime;
  } //end Start()

  void Update() {
    DoUpdate();
  }

  void DoUpdate() {
    // Check time.
    if ((Game_Marbles.time - m_DurationStartTime) >= m_Duration) {
      Destroy(gameObject);
      return;
    }
     
    float timeDelta = Game_Marbles.time - m_IntervalStartTime;

    if (timeDelta >= m_Interval) {
      // Set forward the interval start time, preserving delta.
      m_IntervalStartTime = Game_Marbles.time - (timeDelta - m_Interval);
      Spawn();
    } //end interval check
  }

  void Spawn() {
    // Each axis ranges over plus or minus half of m_BoxExtents, so the box is m_BoxExtents wide
    // and centred on the spawner, matching the gizmo's size.
    Vector3 offset = new Vector3(
      UnityEngine.Random.Range(-0.5f, 0.5f) * m_BoxExtents.x,
      UnityEngine.Random.Range(-0.5f, 0.5f) * m_BoxExtents.y,
      UnityEngine.Random.Range(-0.5f, 0.5f) * m_BoxExtents.z
    );

    for (int i = 0; i < m_FxPrefabs.Length; i++) {
       GameObject fxObj = Instantiate(m_FxPrefabs[i]);
       fxObj.transform.parent = this.transform;
       fxObj.transform.localPosition = offset;
       fxObj.transform.localRotation = Quaternion.Euler(m_OrientationEulers);
    }
  }

  void OnDrawGizmos() {
    Color save = Gizmos.color;
    Gizmos.color = Color.yellow;
    Gizmos.DrawWireCube(transform.position, m_BoxExtents);
    Gizmos.color = save;
  }
}
