using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// This class sits statically in the level and manages nav requests made at runtime
/// </summary>
public class NavMeshPathManager : SystemSingleton<NavMeshPathManager>
{
    private List<NavMeshPathRequest> m_PathQueue = new List<NavMeshPathRequest>();

    public static void QueueForPathing(NavMeshPathRequest request)
    {
        request.m_Timestamp = Time.time;
        request.m_ProcessStatus = PathingStatus.Pending;
        Instance.m_PathQueue.Add(request);
    }

    void Update()
    {
        const int MAX_REQUESTS_PER_FRAME = 10;
        int processes = Mathf.Min(m_PathQueue.Count, MAX_REQUESTS_PER_FRAME);

        for( int i = 0; i < processes; ++i )
        {
            // assert that reference is valid
            var request = m_PathQueue[ i ];

            if( request != null )
            {
                // were we terminated? reset status
                if( request.m_ProcessStatus == PathingStatus.Terminated )
                {
                    request.m_ProcessStatus = PathingStatus.None;
                    continue;
                }

                // Did the request succeed? set result
                if( NavMesh.CalculatePath( request.m_Source, request.m_Destination, request.m_Mask, request.m_Path ) )
                {
                    request.m_ProcessStatus = PathingStatus.Complete;
                }
                else // otherwise, fail
                {
                    request.m_ProcessStatus = PathingStatus.Failed;
                }
            }
        }

        // remove all nav requests which have already been processed
        m_PathQueue.RemoveRange( 0, processes );
    }
}
