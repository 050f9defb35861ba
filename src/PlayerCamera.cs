/*
 * Keeps the player's view on the spawned marble. Awake finds the owning PlayerController up the
 * hierarchy. Each Update picks a camera type through CameraToUse. Under Tilt Five it moves the
 * game board to the marble plus m_Offset and disables the default camera; otherwise it moves this
 * object there and enables the default camera. GetCameraPosition and GetCameraBasis give other
 * code the active camera's position or basis, chosen the same way.
 */
using UnityEngine;
using TiltFive;

public class PlayerCamera : MonoBehaviour
{
    public PlayerController m_PlayerController;

    public GameObject m_FollowObject;

    public Camera m_DefaultCamera;

    public Vector3 m_Offset;

    public TiltFiveManager m_TiltFiveManager;

    enum CameraType
    {
        None = -1,
        Default,
        TiltFive,
    }

    void Awake()
    {
        // Starts at this object and climbs through its parents until one has a PlayerController;
        // if none has one, the field stays null.
        for (Transform currentTransform = transform; currentTransform != null; currentTransform = currentTransform.parent)
        {
            m_PlayerController = currentTransform.GetComponent<PlayerController>();
            if (m_PlayerController != null)
            {
                break;
            }
        }
    }

    public Vector3 GetCameraPosition()
    {
        CameraType cameraToUse = CameraToUse();

        switch (cameraToUse)
        {
            case CameraType.Default:
                return m_DefaultCamera.transform.position;

            case CameraType.TiltFive:
                {
                    if (m_TiltFiveManager.glassesSettings.headPoseCamera == null)
                    {
                        // When there is no head pose camera yet, the origin is returned.
                        return Vector3.zero;
                    }
                    return m_TiltFiveManager.glassesSettings.headPoseCamera.transform.position;
                }
        }

        return Vector3.zero;
    }

    public void GetCameraBasis(out Vector3 origin, out Vector3 forward, out Vector3 up)
    {
        CameraType cameraToUse = CameraToUse();

        switch (cameraToUse)
        {
            case CameraType.Default:
                {
                    origin = m_DefaultCamera.transform.position;
                    forward = m_DefaultCamera.transform.forward;
                    up = m_DefaultCamera.transform.up;
                }
                break;
            case CameraType.TiltFive:
            // Under Tilt Five a fixed world basis at the origin is returned rather than the head
            // pose.
            default:
                {
                    origin = Vector3.zero;
                    forward = Vector3.forward;
                    up = Vector3.up;
                }
                break;
        }
    }

    void Update()
    {
        if (!CacheFollowObject())
        {
            return;
        }

        Vector3 position = m_FollowObject.transform.position + m_Offset;
        // With glasses, the board is moved instead of this object, so the board is what tracks the
        // marble.
        if ((CameraToUse() == CameraType.TiltFive) && (m_TiltFiveManager.gameBoardSettings.currentGameBoard != null))
        {
            m_TiltFiveManager.gameBoardSettings.currentGameBoard.position = position;

            // Disable the default camera when it is not the head pose camera.
            if (!m_TiltFiveManager.glassesSettings.headPoseCamera.Equals(m_DefaultCamera))
            {
                m_DefaultCamera.GetComponent<Camera>().enabled = false;
            }
            return;
        }

        // The default path re-enables the camera, which undoes a disable from an earlier Tilt Five
        // frame.
        transform.position = position;
        m_DefaultCamera.GetComponent<Camera>().enabled = true;
    }

    bool CacheFollowObject()
    {
        if (m_FollowObject != null)
        {
            return true;
        }

        // Uses the avatar once it has spawned; until then, or with no PlayerController, Update returns early.
        if (m_PlayerController == null)
        {
            return false;
        }

        m_FollowObject = m_PlayerController.m_SpawnedAvatarObject;
        return (m_FollowObject != null);
    }

    CameraType CameraToUse()
    {
        if (m_TiltFiveManager == null)
        {
            return CameraType.Default;
        }

        // Without a PlayerController, the choice falls back to Default if a default camera exists,
        // and to None otherwise.
        if (m_PlayerController != null)
        {
            if (!m_TiltFiveManager.enabled)
            {
                return CameraType.Default;
            }

            if (m_TiltFiveManager.glassesSettings.headPoseCamera == null)
            {
                return CameraType.Default;
            }

            return CameraType.TiltFive;
        }
        else if (m_DefaultCamera != null)
        {
            return CameraType.Default;
        }
        else
        {
            return CameraType.None;
        }
    }
}
