/*
 * Start looks up the PlayerController for this object. Only if one is found and m_TiltFiveManager
 * is set does it change m_PlayerIndex to -1. OnDrawGizmos draws m_Acceleration as a cyan line from
 * the object.
 */
using UnityEngine;
using TiltFive;

public class Gyro : MonoBehaviour
{
	public int m_PlayerIndex = 0;
	public int m_GyroIndex = 0;
	
	private PlayerController m_PlayerController;
	private TiltFiveManager m_TiltFiveManager;
		
	public Vector3 m_Acceleration;

	private bool m_Init = false;

	// Use this for initialization
	void Start()
	{
		if ( !CachePlayerController() )
		{
			return;
		}
		
		if ( m_TiltFiveManager == null )
		{
			return;
		}
		
		m_PlayerIndex = -1;
	}
	
	// Update is called once per frame
	void Update()
	{
		if ( m_Init )
		{
			return;
		}
	}
	
	/// <summary>
	/// Fetches the controller once and reuses the cached one afterwards; returns false while none
	/// is found.
	/// </summary>
	private bool CachePlayerController()
	{
		if ( m_PlayerController != null )
		{
			return ( true );
		}

		m_PlayerController = PlayerController.Fetch( gameObject );

		return ( m_PlayerController != null );
	}

	void OnDrawGizmos()
	{
		Color c = Gizmos.color;

		Gizmos.color = Color.cyan;
		Gizmos.DrawLine( transform.position, transform.position + m_Acceleration );

		Gizmos.color = c;
	}
}
