/*
 * Keeps a NavMeshAgent's path current without computing it in place: SetNavTarget marks the
 * handler dirty, the next Update writes the position and target into one reused request and queues
 * it with NavMeshPathManager, and a Complete request has its path swapped with the agent's.
 */
using UnityEngine.AI;
using UnityEngine;

/// <summary>
/// Component for use with NavMeshAgent, handles asynchronous steering
/// </summary>
public class NavMeshPathHandler : MonoBehaviour
{

    public Vector3 m_Target;
    public NavMeshPathRequest m_PathRequest;
    NavMeshAgent m_NavAgent;
    bool m_Dirty; // Evaluate on update

    void Awake()
    {
        m_NavAgent = GetComponent<NavMeshAgent>();
        m_PathRequest = NavMeshPathRequest.Construct();
    }

    void Update( )
    {
        if( m_PathRequest.Status( ) == PathingStatus.Complete)
        {
            NavMeshPath path = m_NavAgent.path;
            m_NavAgent.path = m_PathRequest.m_Path;
            m_PathRequest.m_Path = path;
            m_PathRequest.m_ProcessStatus = PathingStatus.None; //reset request status
        }

        if (m_Dirty)
        {
            m_PathRequest.Update(this.transform.position, m_Target);

            // A Pending request is already queued; the manager reads the endpoints just written
            // when it reaches it.
            if (m_PathRequest.Status( ) != PathingStatus.Pending)
            {
                NavMeshPathManager.QueueForPathing(m_PathRequest);
            }

            m_Dirty = false;
        }
    }

    public void SetNavTarget(Vector3 target)
    {
        m_Dirty = true;
        m_Target = target;
    }

    public void ClearTarget( )
    {
        m_PathRequest.m_ProcessStatus = PathingStatus.Terminated;
    }

}
