/*
 * Rotates m_Pendulum about this object's local Z as a sine of shared game time, swinging between
 * plus and minus m_SwingAngle.
 */
using UnityEngine;

public class Pendulum : MonoBehaviour
{
    public float m_SwingAngle = 45f;
    public float m_DegreesPerSecond = 180f;

    public Rigidbody m_Pendulum;

    public float m_TimeOffset;

    float m_StartTime;

    void OnEnable()
    {
        m_StartTime = Game_Marbles.time;
    }


    void Update()
    {
        // The default of 180 degrees per second advances the sine by pi each second, so one full
        // swing cycle takes 2 seconds.
        var calc = (Game_Marbles.time - m_StartTime + m_TimeOffset) * m_DegreesPerSecond * Mathf.Deg2Rad;

        var x = Mathf.Sin(calc);

        m_Pendulum.MoveRotation(transform.rotation * Quaternion.Euler(0f, 0f, x * m_SwingAngle));
    }
}
