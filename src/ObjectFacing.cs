using UnityEngine;

public class ObjectFacing : MonoBehaviour
{
    /// <summary>
    /// Which object does this object need to face to?
    /// </summary>
    public GameObject m_ObjectToFace;

    /// <summary>
    /// How quickly should this objec face?
    /// </summary>
    public float m_SmoothTime = 1.0f;

    // dampen parameter
    private float velocity;

    void Awake( )
    {

    }

    void Start()
    {
        Vector3 dir = transform.position - m_ObjectToFace.transform.position;
        dir.y = 0.0f;
        dir.Normalize();

        if( Mathf.Approximately( dir.sqrMagnitude, 0.0f ))
        {
            dir = Vector3.forward;
        }

        transform.forward = dir;
    }

    void Update()
    {

    }

    void LateUpdate()
    {
        Vector3 dir = Vector3.zero;
        dir = transform.position - m_ObjectToFace.transform.position;
        dir.y = 0.0f; // always facing sideways
        dir.Normalize();

        // objects are oriented backwards by default
        // get their start rotation, form vector in range of 0 - 360 degrees
        float start = transform.rotation.eulerAngles.y;

        // corrective for negative half of circle range
        float target = Mathf.Atan2( dir.x, dir.z ) * Mathf.Rad2Deg;

        // smooth damp from start to end
        float smooth_damped = Mathf.SmoothDampAngle( start, target, ref velocity, m_SmoothTime );

        // set y euler rotation to minimize smoothly, keep other axises the same
        Vector3 old_euler = transform.rotation.eulerAngles;
        old_euler.y = smooth_damped;

        // set new euler
        transform.rotation = Quaternion.Euler( old_euler );
    }
}
