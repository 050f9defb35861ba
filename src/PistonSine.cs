/*
 * Moves m_PistonObject's Rigidbody between two world points fixed at Start, using a sine of shared
 * game time with period m_Period and phase m_Phase.
 */
using UnityEngine;

public class PistonSine : MonoBehaviour
{
    public float m_Period = 1f;
    public float m_Phase;

    float m_Amplitude = 0.5f;
    float m_Offset = 0.5f;
    public GameObject m_PistonObject;

    public Vector3 m_OffsetLow;
    public Vector3 m_OffsetHigh;

    float m_StartTime;

    Vector3 m_WorldLow;
    Vector3 m_WorldHigh;

    void Start()
    {
        m_StartTime = Game_Marbles.time;

        // Endpoints are captured only once, so moving this object later does not move the travel
        // line.
        m_WorldLow = transform.position + (transform.rotation * m_OffsetLow);
        m_WorldHigh = transform.position + (transform.rotation * m_OffsetHigh);
    }

    void Update()
    {
        if (m_PistonObject == null)
        {
            return;
        }

        var sinInput = ((Game_Marbles.time - m_StartTime) + m_Phase) * (2f * Mathf.PI) * (1 / m_Period);

        // An amplitude and offset of 0.5 map the sine's -1..1 onto 0..1, which keeps the lerp
        // between the two endpoints.
        var sinResult = Mathf.Sin(sinInput) * m_Amplitude + m_Offset;

        var pos = Vector3.Lerp(m_WorldLow, m_WorldHigh, sinResult);

        m_PistonObject.GetComponent<Rigidbody>().MovePosition(pos);
    }
}
