using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// Structures @NavMeshExtension's asynchronous pathing solution
/// </summary>
public class NavMeshPathRequest
{
    public float m_Timestamp;

    public Vector3 m_Source;
    public Vector3 m_Destination;
    //result
    public NavMeshPath m_Path;

    public PathingStatus m_ProcessStatus;

    public int m_Mask = NavMesh.AllAreas;

    public static NavMeshPathRequest Construct()
    {
        return new NavMeshPathRequest()
        {
            m_Path = new NavMeshPath(),
        };
    }

    /// <summary>
    /// What status is this nav request in?
    /// </summary>
    /// <returns></returns>
    public PathingStatus Status()
    {
        return m_ProcessStatus;
    }

    /// <summary>
    /// Update cached data
    /// </summary>
    /// <param name="source"></param>
    /// <param name="destination"></param>
    public void Update(Vector3 source, Vector3 destination)
    {
        m_Source = source;
        m_Destination = destination;
    }

}
