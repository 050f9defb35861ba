/*
 * Moves its Rigidbody along with the one MovingPlatform that MovingPlatform's collision callbacks
 * assign and clear.
 */
using UnityEngine;

public class PlatformFollow : MonoBehaviour
{
    public MovingPlatform m_Platform;

    void FixedUpdate()
    {
        if (m_Platform == null)
        {
            return;
        }

        GetComponent<Rigidbody>().MovePosition(transform.position + m_Platform.positionDelta);
    }

    public void Follow(MovingPlatform p)
    {
        // Keeps the first platform, so touching a second one while following does not switch to
        // it.
        if (m_Platform == null)
        {
            m_Platform = p;
        }
    }

    public void UnFollow(MovingPlatform p)
    {
        if (m_Platform == p)
        {
            m_Platform = null;
        }
    }
}
