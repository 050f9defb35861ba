/*
 * Keeps a list of the Ground-tagged objects this body is touching; IsOnGround is true while the
 * list has at least one entry.
 */
using UnityEngine;
using System.Collections.Generic;

public class GroundTracking : MonoBehaviour
{
    private List< GameObject > m_Objects = new List< GameObject >();

	// Use this for initialization
	void Start ()
	{
	
	}

    public bool IsOnGround()
    {
        return ( m_Objects.Count > 0 );
    }

	void FixedUpdate ()
	{
        // Drops entries whose objects have been destroyed.
        m_Objects.RemoveAll( delegate ( GameObject x ) { return ( x == null ); } );
	}

	void OnCollisionEnter( Collision c )
	{
		if (c.gameObject.tag != "Ground")
		{
			return;
		}
		
        // Removing before adding keeps each object listed once, even if the enter event fires
        // again.
        m_Objects.RemoveAll( delegate ( GameObject x ) { return ( x == c.gameObject ); } );
        m_Objects.Add( c.gameObject );
	}
	
	void OnCollisionExit( Collision c )
	{
		m_Objects.RemoveAll( delegate ( GameObject x ) { return ( x == c.gameObject ); } );
	}
	
	void OnDrawGizmos()
	{
		if ( m_Objects.Count > 0 )
		{
			Gizmos.DrawLine( transform.position, transform.position + ( Vector3.up * transform.localScale.y ) );
		}
	}
}
