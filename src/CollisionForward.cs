/*
 * Defines empty Awake, Start, Update and LateUpdate callbacks and keeps no state.
 */
using UnityEngine;

public class CollisionForward : MonoBehaviour {
  void Awake() {}

  // Start is called once before the first execution of Update after the MonoBehaviour is created
  void Start () {}

  // Update is called once per frame
  void Update () {}

  void LateUpdate() {
  }
}
