// Fancy way to sync animations across levels in MarbleKart.

using UnityEngine;

public class AnimationSync : MonoBehaviour {
  Animation m_Animation;

  void Awake() {
    if (m_Animation == null) {
      m_Animation = GetComponent<Animation>();
    }
  }

   // Invoked by broadcast message from GameStateManager:
  void StartGame() {
    // Rewinding first makes every copy restart from time zero on each StartGame, so all copies
    // stay in step even if one was already playing.
    m_Animation.Rewind();
    m_Animation.Play();
  }
}
