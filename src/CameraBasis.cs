/*
 * Builds a flat steering basis from where the camera is relative to the player's spawned avatar,
 * and hands it to MarbleMovement every frame. Awake fills any references left empty in the
 * inspector. Update then caches the avatar from PlayerController on first need and recomputes
 * forward and right. The editor gizmo draws that same basis, scaled by the avatar's size.
 */
using UnityEngine;

public class CameraBasis : MonoBehaviour {
  public PlayerController m_PlayerController;
  public MarbleMovement m_MarbleMovement;
  public PlayerCamera m_PlayerCamera;
  GameObject m_AvatarObject;

  Vector3 m_Forward;
  Vector3 m_Right;

  // How to find the avatar:
  // We have our spawned avatar objects. First we need to find the
  // avatar that is associated with this controller. Not all avatars
  // have the same parenting setup, so asking the PlayerController
  // is our best bet.
  //
  // We cache it so long as it isn't null. We need it cached so that
  // we can draw the gizmos even when we aren't playing.

  void Awake() {
    if (m_PlayerController == null) {
      m_PlayerController = GetComponent<PlayerController>();
    }

    if (m_MarbleMovement == null) {
      m_MarbleMovement = GetComponent<MarbleMovement>();
    }

    if (m_PlayerCamera == null) {
      // This search includes inactive children and takes the first match, and if there is none
      // m_PlayerCamera stays null.
      PlayerCamera[] cams = GetComponentsInChildren<PlayerCamera>(true);
      if (cams.Length != 0) {
        m_PlayerCamera = cams[0];
      }
    }
  }

  void Update() {
    // Our input magnitude was determined by our camera's forward vector,
    // and when we have no free-cam (and the camera is in the same position)
    // this will be zero.

    if (!CacheAvatarObject()) {
      return;
    }

    Vector3 deltavector = m_AvatarObject.transform.position - m_PlayerCamera.GetCameraPosition();
    deltavector.y = 0.0f;

    // Example: with the camera at (0,5,-10) and the avatar at the origin, the flattened delta
    // (0,0,10) gives forward (0,0,1), and right = up × forward = (1,0,0).
    m_Forward = deltavector.normalized;
    m_Right = Vector3.Cross(Vector3.up, m_Forward).normalized;

    m_MarbleMovement.SetBasis(m_Forward, m_Right);
  } //end update()

  bool CacheAvatarObject() {
    // Once found, the avatar is kept. A destroyed avatar compares equal to null in Unity, so the
    // next call asks PlayerController again.
    if (m_AvatarObject != null) {
      return true;
    }

    m_AvatarObject = m_PlayerController.m_SpawnedAvatarObject;

    return m_AvatarObject != null;
  }

  void OnDrawGizmos() {
    if (m_AvatarObject == null) {
      return;
    }

    Color save = Gizmos.color;

    Gizmos.color = Color.blue;
    Gizmos.DrawLine(
      m_AvatarObject.transform.position,
      m_AvatarObject.transform.position + (m_Forward * m_AvatarObject.transform.localScale.z)
    );

    Gizmos.color = Color.red;
    Gizmos.DrawLine(
      m_AvatarObject.transform.position,
      m_AvatarObject.transform.position + (m_Right * m_AvatarObject.transform.localScale.x)
    );

    Gizmos.color = save;
  } //end OnDrawGizmos()
} //end CameraBasis
