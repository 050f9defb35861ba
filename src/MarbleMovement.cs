/*
 * Turns stick and keyboard input into a physics force on the player's spawned marble each fixed
 * step. It waits until the PlayerController has spawned an avatar, reads the Tilt Five stick and
 * the WASD keys into m_StickVector, and clamps that vector to unit length. It then maps the vector
 * onto the forward and right basis set through SetBasis, scales it by m_ForceMagnitude shaped by
 * m_ForceCurve against current speed, and adds the result to the avatar's Rigidbody.
 */
using UnityEngine;
using InControl;
using System;
using TiltFive;

public class MarbleMovement : MonoBehaviour
{
    /// <summary>
    /// Overwritten every FixedUpdate from the PlayerController's index, so inspector edits do not
    /// persist in play mode.
    /// </summary>
    public int m_ControllerIndex;
    public int m_AnalogIndexZ = 1;
    public bool m_NegateAxisZ;

    public int m_AnalogIndexX;
    public bool m_NegateAxisX;

    public Vector3 m_StickVector;
    public Vector3 m_TransformedStickVector;

    public Vector3 m_ForwardVector = Vector3.forward;
    public Vector3 m_RightVector = Vector3.right;

    [Tooltip("The maximum speed attainable by the marble under its own power. The marble can still exceed this speed under the influence of environmental effects (e.g. boosts, downhill track, etc).")]
    [Range(0, float.MaxValue)]
    public float m_TopSpeed;
    public float m_ForceMagnitude;

    [Tooltip("Modifies the force applied depending on the marble's speed.")]
    public AnimationCurve m_ForceCurve;

    public Vector3 m_ForceVector;

    public float m_AirControlScalar = 0.5f;

    PlayerController m_PlayerController;

    GameObject m_AvatarObject;

    InputDevice m_InputDevice;

    void Awake()
    {
        if (m_PlayerController == null)
        {
            m_PlayerController = GetComponent<PlayerController>();
        }
    }

    public void SetBasis(Vector3 forward, Vector3 right)
    {
        m_ForwardVector = forward;
        m_RightVector = right;
    }

    void FixedUpdate()
    {
        if (!CacheAvatarObject())
        {
            return;
        }

        m_ControllerIndex = m_PlayerController.m_PlayerIndex.m_Index;

        CacheInputDevice();

        float rawForwardValue = 0f;
        float rawRightValue = 0f;

        Vector2 tiltFiveStickTilt;
        // Reads the right wand of player one whatever m_ControllerIndex is; when there is no
        // reading, both axes start at zero.
        if (TiltFive.Input.TryGetStickTilt(out tiltFiveStickTilt, ControllerIndex.Right, PlayerIndex.One))
        {
            rawRightValue = tiltFiveStickTilt.x * (m_NegateAxisX ? -1f : 1f);
            rawForwardValue = tiltFiveStickTilt.y * (m_NegateAxisZ ? -1f : 1f);
        }

        // Keys add onto the stick value, so W held with the stick fully forward gives 2 before the
        // clamp below.
        if (UnityEngine.Input.GetKey(KeyCode.W))
        {
            rawForwardValue += 1f * (m_NegateAxisZ ? -1f : 1f);
        }

        if (UnityEngine.Input.GetKey(KeyCode.S))
        {
            rawForwardValue += -1f * (m_NegateAxisZ ? -1f : 1f);
        }

        if (UnityEngine.Input.GetKey(KeyCode.A))
        {
            rawRightValue += -1f * (m_NegateAxisX ? -1f : 1f);
        }

        if (UnityEngine.Input.GetKey(KeyCode.D))
        {
            rawRightValue += 1f * (m_NegateAxisX ? -1f : 1f);
        }

        m_StickVector = Vector3.zero;
        m_StickVector.z = rawForwardValue;
        m_StickVector.x = rawRightValue;

        // Caps input length at 1: W and D together give (1, 0, 1), length about 1.414, which
        // normalises to about (0.707, 0, 0.707).
        if (m_StickVector.magnitude > 1f)
        {
            m_StickVector = m_StickVector.normalized;
        }

        m_TransformedStickVector = (m_StickVector.z * m_ForwardVector) + (m_StickVector.x * m_RightVector);

        var topSpeedSqr = m_TopSpeed * m_TopSpeed;
        // The speed fraction compares squared speeds: a top speed of 10 and a speed of 5 give 25 /
        // 100 = 0.25 as the curve input, and any speed at or above top speed gives 1.
        float scalar = m_ForceCurve.Evaluate(Mathf.Clamp(m_AvatarObject.GetComponent<Rigidbody>().velocity.sqrMagnitude, 0, topSpeedSqr) / topSpeedSqr);
        float forceMagnitude = m_ForceMagnitude * scalar;

        if (m_AvatarObject.TryGetComponent(out GroundTracking groundTracking) && (groundTracking.IsOnGround() == false))
        {
            forceMagnitude *= m_AirControlScalar;
        }

        m_ForceVector = m_TransformedStickVector * forceMagnitude;

        m_AvatarObject.GetComponent<Rigidbody>().AddForce(m_ForceVector, ForceMode.Force);
    }

    bool CacheInputDevice()
    {
        if (m_InputDevice != null)
        {
            return true;
        }

        // An out-of-range index leaves the device uncached, so the lookup is tried again on the
        // next step.
        if ((m_ControllerIndex < 0) || (m_ControllerIndex >= InputManager.Devices.Count))
        {
            return false;
        }

        m_InputDevice = InputManager.Devices[m_ControllerIndex];
        return (m_InputDevice != null);
    }

    bool CacheAvatarObject()
    {
        if (m_AvatarObject != null)
        {
            return true;
        }

        m_AvatarObject = m_PlayerController.m_SpawnedAvatarObject;
        return (m_AvatarObject != null);
    }

    public enum ButtonId
    {
        START,
    }
}
