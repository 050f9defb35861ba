/// <summary>
/// Where a NavMeshPathRequest stands in NavMeshPathManager's queue
/// </summary>
public enum PathingStatus
{
    None,
    Pending,
    Complete,
    Failed,
    Terminated,
}
