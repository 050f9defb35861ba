/*
 * Holds a player's zero-based index, read by the controller registry and spawned avatars.
 */
using UnityEngine;

public class PlayerIndexer : MonoBehaviour
{
    /// <summary>
    /// Stays -1 until the manager or a spawn callback assigns an index.
    /// </summary>
    public int m_Index = -1;
}
