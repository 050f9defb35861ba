/*
 * Moves the object back and forth along m_Axis from its starting local position as a sine of
 * shared game time, with amplitude, offset and phase set in the inspector.
 */
using UnityEngine;

public class Oscillate : MonoBehaviour
{
    public Vector3 m_Axis = Vector3.up;
    public float m_Amplitude = 1f;
    public float m_Frequency = 1f;

    public float m_Phase;
    public float m_Offset;

    private float m_StartTime;

    Vector3 m_startingPos;

    void Reset()
    {
        m_Axis = Vector3.up;
        m_Amplitude = 1f;
        m_Frequency = 1f;

        m_Phase = 0f;
        m_Offset = 0f;
    }

    void Awake()
    {
        m_StartTime = Game_Marbles.time;
        m_Axis.Normalize();

        m_startingPos = transform.localPosition;
    }


    void FixedUpdate()
    {
        float elapsedTime = Game_Marbles.time - m_StartTime;


        DoPosition(elapsedTime);
    }

    void DoPosition(float t)
    {
        float periodScalar = 1f;
        // A frequency at or below zero leaves the scalar at 1 instead of dividing by it.
        if (m_Frequency > 0f)
        {
            periodScalar = 1f / m_Frequency;
        }

        // Shifts phase by world X: an X of 66.4 floors to 66, which gives -2.
        float xOffset = Mathf.Floor(transform.position.x) / -33f;

        var originalOffsetCalc = (t + m_Phase + xOffset) * periodScalar;
        float magnitude = ((Mathf.Sin(originalOffsetCalc) * m_Amplitude) + m_Offset);

        transform.localPosition = m_startingPos + (m_Axis * (magnitude));
    }
}
