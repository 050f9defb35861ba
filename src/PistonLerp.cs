/*
 * Drives m_PistonObject through a repeating four-phase cycle between a low and a high point placed
 * relative to this transform: linear rise, hold high, linear fall, hold low. The phase durations
 * add up to the period, and m_Offset shifts where in the cycle this piston starts.
 */
using UnityEngine;

public class PistonLerp : MonoBehaviour
{
    public Rigidbody m_PistonObject;

    public float m_Offset;

    public float m_Rise = 0.25f;
    public float m_High = 0.5f;
    public float m_Fall = 0.25f;
    public float m_Low = 0.5f;

    Vector3 low;
    Vector3 high;

    public Vector3 m_UpPosition = Vector3.up;
    public Vector3 m_DownPosition = -Vector3.up;

    float m_StartTime;

    void Start()
    {
        m_StartTime = Game_Marbles.time;
    }

    void Update()
    {
        if (m_PistonObject == null)
        {
            return;
        }
        float period = m_Rise + m_High + m_Fall + m_Low;

        // With the defaults the period is 1.5, so a game time of 2.0 wraps to 0.5, which falls
        // inside the high hold.
        float t = Mathf.Repeat((Game_Marbles.time - m_StartTime) + m_Offset, period);

        float riseEnd = m_Rise;
        float highEnd = riseEnd + m_High;
        float fallEnd = highEnd + m_Fall;
        float lowEnd = fallEnd + m_Low;

        float lerpValue = 0f;

        if (t < riseEnd)
        {
            float progress = Mathf.InverseLerp(0f, riseEnd, t);
            lerpValue = Mathf.Lerp(0f, 1f, progress);
        }
        else if (t < highEnd)
        {
            lerpValue = 1f;
        }
        else if (t < fallEnd)
        {
            // At t = 0.875 with the defaults, InverseLerp(0.75, 1.0, t) gives 0.5, so the piston
            // is halfway down.
            float progress = Mathf.InverseLerp(highEnd, fallEnd, t);
            lerpValue = Mathf.Lerp(1f, 0f, progress);
        }
        else if (t < lowEnd)
        {
            lerpValue = 0f;
        }

        Vector3 selfPos = this.transform.position;
        Quaternion selfRot = transform.rotation;

        // Endpoints are rebuilt every frame, so moving or rotating this object moves the travel
        // line too; the gizmo draws the latest values.
        high = (selfRot * m_UpPosition) + selfPos;
        low = (selfRot * m_DownPosition) + selfPos;

        Vector3 newPos = Vector3.Lerp(low, high, lerpValue);

        m_PistonObject.MovePosition(newPos);
    }

    void OnDrawGizmos()
    {
        var original = Gizmos.color;
        Gizmos.color = Color.red;

        Gizmos.DrawLine(low, high);

        Gizmos.color = original;
    }
}
