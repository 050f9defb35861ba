/*
 * Declares an RPC-named handler whose body is empty.
 */
using UnityEngine;

public class SyncPlayerCreation : MonoBehaviour
{
    void RPC_CreateRemotePlayer(int playerIndex, NetworkingShim.NetworkViewID netId)
    {
    }
}
