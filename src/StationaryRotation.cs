/*
 * Holds a player transform, but its LateUpdate does nothing.
 */
using UnityEngine;

public class StationaryRotation : MonoBehaviour
{
	public Transform player;

	void LateUpdate()
	{
	}
}
