/*
 * Kills the avatar of any player whose object hits this collider; other collisions are ignored.
 */
using UnityEngine;

public class DeathPlane : MonoBehaviour {

	void OnCollisionEnter(Collision c)
	{
		PlayerController p = PlayerController.Fetch( c.gameObject );
		if ( p == null ) return;
		
		p.KillAvatar();
	}
}
