// Stand-in for UnityEngine.AI (NavMesh, NavMeshPath, NavMeshAgent), plain code written for this project: no baked mesh, every path is a straight line.
namespace UnityEngine.AI
{
    public enum NavMeshPathStatus { PathComplete, PathInvalid }

    public class NavMeshPath
    {
        public Vector3[] corners = new Vector3[0];
        public NavMeshPathStatus status = NavMeshPathStatus.PathInvalid;
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;

        /// <summary>The straight path from source to target; the area mask has no areas to pick from.</summary>
        public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
        {
            path.corners = new[] { sourcePosition, targetPosition };
            path.status = NavMeshPathStatus.PathComplete;
            return true;
        }
    }

    /// <summary>Moves its transform along its path's corners at speed, one step each Update.</summary>
    public class NavMeshAgent : MonoBehaviour
    {
        public float speed = 3.5f;

        NavMeshPath m_Path = new NavMeshPath();
        int m_NextCorner;

        public Vector3 velocity { get; private set; }

        /// <summary>Reads and writes copies, as the agent keeps its own path.</summary>
        public NavMeshPath path
        {
            get { return new NavMeshPath { corners = (Vector3[])m_Path.corners.Clone(), status = m_Path.status }; }
            set
            {
                m_Path = new NavMeshPath { corners = (Vector3[])value.corners.Clone(), status = value.status };
                m_NextCorner = 0;
            }
        }

        void Update()
        {
            Vector3 start = transform.position;
            Vector3 position = start;
            float step = speed * Time.deltaTime;
            while (m_NextCorner < m_Path.corners.Length)
            {
                Vector3 toCorner = m_Path.corners[m_NextCorner] - position;
                float distance = toCorner.magnitude;
                if (distance > step)
                {
                    position += toCorner * (step / distance);
                    break;
                }
                position = m_Path.corners[m_NextCorner++];
                step -= distance;
            }
            transform.position = position;
            velocity = Time.deltaTime > 0f ? (position - start) / Time.deltaTime : Vector3.zero;
        }
    }
}
