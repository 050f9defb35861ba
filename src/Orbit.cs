/*
 * Turns the object each frame by m_DegreesPerSecond times frame time.
 */
using UnityEngine;

public class Orbit : MonoBehaviour
{

    public float m_DegreesPerSecond = 15.0f;

    // Update is called once per frame
    void Update()
    {
        transform.Rotate(transform.up, m_DegreesPerSecond * Time.deltaTime);
    }
}
