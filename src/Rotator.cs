/*
 * Sets the rotation each frame from the time since Awake rather than adding to it: with the
 * default 180 degrees per second about Y and no offset, 0.5 s gives (0, 90, 0).
 */
using UnityEngine;

public class Rotator : MonoBehaviour
{
	public Vector3 m_DegreesPerSecond = Vector3.up * 180;
    public Vector3 m_Offset;
    public Vector3 m_StartingEulers;
    public float m_StartTime;

    private void Awake()
    {
        m_StartingEulers = transform.rotation.eulerAngles;
        m_StartTime = Game_Marbles.time;
    }

    void Update()
    {
        float time = Game_Marbles.time - m_StartTime;
		transform.rotation = Quaternion.Euler(time * m_DegreesPerSecond + m_Offset);
    }
}
