/*
 * Runs the match clock and ends or resets the round. Each Update polls the debug keys and compares
 * the elapsed Game_Marbles.time with m_TotalGameTime. Once m_Ended is set, it sends EndGame to the
 * object of every PlayerController and then clears the flag. ResetGame restarts the clock from the
 * current time.
 */
using UnityEngine;

public class GameLifetime : MonoBehaviour
{
	public float m_TotalGameTime = 300f;

	private float m_StartTime;
	/// <summary>
	/// m_Ended is a request that Update consumes. m_TimeUp latches, so the time limit ends the game
	/// only once until ResetGame runs.
	/// </summary>
	private bool m_Ended = false;
	private bool m_TimeUp = false;

	private NetworkingShim.NetworkView m_NetView;

	void Awake()
	{
		if ( m_NetView == null )
		{
			m_NetView = GetComponent<NetworkingShim.NetworkView>();
		}
	}

	void Start( )
	{
		ResetGame();

	}

	void Update()
	{
		if ( Input.GetKeyDown( KeyCode.F12 ) )
		{
			m_Ended = true;
		}

		if ( Input.GetKeyDown( KeyCode.F2 ) )
		{
			// F2 through F5 ask every peer to kill the avatar of player index 0 through 3.
			m_NetView.RPC( "RPC_KillAvatar", NetworkingShim.RPCMode.All, 0f );
		}

		if ( Input.GetKeyDown( KeyCode.F3 ) )
		{
			m_NetView.RPC( "RPC_KillAvatar", NetworkingShim.RPCMode.All, 1f );
		}

		if ( Input.GetKeyDown( KeyCode.F4 ) )
		{
			m_NetView.RPC( "RPC_KillAvatar", NetworkingShim.RPCMode.All, 2f );
		}

		if ( Input.GetKeyDown( KeyCode.F5 ) )
		{
			m_NetView.RPC( "RPC_KillAvatar", NetworkingShim.RPCMode.All, 3f );
		}

		// F3 also destroys player 1's spawned avatar on this machine.
		if ( Input.GetKeyDown( KeyCode.F3 ) )
		{
			PlayerController pc = PlayerController.Fetch( 1 );

			if ( pc != null )
			{
				Destroy( pc.m_SpawnedAvatarObject );
			}
		}

		if ( Input.GetKeyDown( KeyCode.Space ) )
		{
			ResetGame();

			PlayerController[] pcs = (PlayerController[]) FindObjectsOfType( typeof( PlayerController ) );

			foreach ( PlayerController pc in pcs )
			{
				pc.gameObject.SendMessage( "ResetGame" );
			}
		}
		
		float currentTime = Game_Marbles.time - m_StartTime;

		// A limit of zero or less disables the time limit. For example, with a limit of 300 and
		// m_StartTime 10, the game ends on the first frame where time exceeds 310.
		if ( ( m_TotalGameTime > 0f ) && ( currentTime > m_TotalGameTime ) && !m_TimeUp )
		{
			m_Ended = true;
			m_TimeUp = true;
		}
		
		if ( m_Ended )
		{
			PlayerController[] pcs = (PlayerController[]) FindObjectsOfType( typeof( PlayerController ) );

			foreach ( PlayerController pc in pcs )
			{
				pc.gameObject.SendMessage( "EndGame" );
			}
			
			m_Ended = false;
		}		
	}

	[NetworkingShim.RPC]
	private void RPC_KillAvatar( int index )
	{
		PlayerController pc = PlayerController.Fetch( index );

		// An index with no matching player is ignored.
		if ( pc == null )
		{
			return;
		}

		pc.ResetSpawn();
		pc.KillAvatar();
	}

	private void ResetGame()
	{
		m_Ended = false;
		m_TimeUp = false;
		m_StartTime = Game_Marbles.time;
	}

	public void EndGame()
	{
		m_Ended = true;
	}
}
