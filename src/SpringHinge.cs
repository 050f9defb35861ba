/*
 * Launches a player who enters this trigger. The hinge object tilts to m_LaunchAngle about its
 * local X axis, and the player's rigidbody gets an impulse along this object's up axis turned by
 * the same angle. The trigger then switches itself off until Update, after m_ResetDelay seconds,
 * puts the hinge back and enables it again.
 */
using UnityEngine;
using NetworkingShim;

public class SpringHinge : MonoBehaviour
{
    public float        m_LaunchAngle;
    public float        m_ForceMagnitude;
    public GameObject   m_HingeObject;
    public float        m_ResetDelay;
    public bool         m_OverrideForces;

    public GameObject   m_FxSpringPrefab;

    private float       m_TriggerTime;

    void OnTriggerEnter(Collider c)
    {
        // Colliders without a registered player are ignored.
        PlayerController pc = PlayerController.Fetch(c.gameObject);
        if (pc == null) { return; }

        // Rotate the hinge object.
        m_HingeObject.transform.localRotation = Quaternion.Euler(new Vector3(m_LaunchAngle, 0.0f, 0.0f));

        // Add force in launch angle direction!
        Vector3 force = transform.rotation * Quaternion.Euler(new Vector3(m_LaunchAngle, 0.0f, 0.0f)) * Vector3.up * m_ForceMagnitude;
        // With overriding on, the launch no longer depends on how the player was moving.
        if (m_OverrideForces)
        {
            c.gameObject.GetComponent<Rigidbody>().velocity = Vector3.zero;
        }
        // An angle of 0 pushes along this object's up axis and 90 along its forward axis, scaled
        // by m_ForceMagnitude.
        c.gameObject.GetComponent<Rigidbody>().AddForce( force, ForceMode.Impulse );

        m_TriggerTime = Game_Marbles.time;

        // until object reset...Prevent multiple triggers
        GetComponent<Collider>().enabled = false;

        if (m_FxSpringPrefab != null)
        {
            GameObject FXObject = GameObject.Instantiate(m_FxSpringPrefab);
            FXObject.transform.position = this.transform.position;
        }
    }

    void Update()
    {
        // Reset hinge object.
        if (m_TriggerTime > 0.0f && (Game_Marbles.time - m_TriggerTime) >= m_ResetDelay)
        {
            // A trigger at time 10 with a 2 s delay resets on the first frame at time 12 or later;
            // a trigger time of zero means no reset is pending.
            m_HingeObject.transform.localRotation = Quaternion.identity;
            m_TriggerTime = 0.0f;

            GetComponent<Collider>().enabled = true;
        }
    }

    private void OnDrawGizmos()
    {
        Color gzmColor = Gizmos.color;

        Gizmos.color = Color.yellow;
        Gizmos.DrawLine(transform.position, transform.position + (transform.up * 5));

        Gizmos.color = Color.red;
        Quaternion rot = transform.rotation * Quaternion.Euler(new Vector3(m_LaunchAngle, 0.0f, 0.0f));
        Gizmos.DrawLine(transform.position, transform.position + (rot * Vector3.up * 5));

        Gizmos.color = gzmColor;
    }
}
