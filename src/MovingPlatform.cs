/*
 * Records how far the platform moved each physics step and tells PlatformFollow bodies that touch
 * it to start or stop following it.
 */
using UnityEngine;

public class MovingPlatform : MonoBehaviour
{
    public Vector3 positionDelta;
    Vector3 oldPosition;

    private void FixedUpdate()
    {
        // Displacement since the previous step; oldPosition starts at zero, so the first step
        // reports the full position.
        positionDelta = transform.position - oldPosition;
        oldPosition = transform.position;
    }

    private void OnCollisionEnter(Collision c)
    {
        PlatformFollow platform = c.gameObject.GetComponent<PlatformFollow>();
        if (platform == null)
        {
            return;
        }

        platform.Follow(this);
    }

    private void OnCollisionExit(Collision c)
    {
        PlatformFollow platform = c.gameObject.GetComponent<PlatformFollow>();
        if (platform == null)
        {
            return;
        }

        platform.UnFollow(this);
    }
}
