/*
 * Starts a game and provides the shared game clock. Offline, Start initializes the player manager
 * and starts the game immediately. Networked, RunGame takes the config and view ID; the server
 * then syncs players at 3 seconds, coins and spinners at 5, and starts the game at 7, sending its
 * start time to the other peers. LocalStartGame stores that start time, which the static time
 * property subtracts, and broadcasts StartGame through the scene.
 */
using UnityEngine;
using System.Collections;

using NetworkingShim;

public class Game_Marbles : MonoBehaviour
{
	private static float s_StartTime = 0f;
	private static float s_TimeScale = 1f;

	private PlayerManager_Marbles m_PlayerManager;
	private CoinManager m_CoinManager;
	private SpinnerManager m_SpinnerManager;

	private NetworkView m_NetView;

	private SimpleJSON.JSONNode m_GameConfig;

	private delegate void DelayedCall( object userData );

	/// <summary>
	/// Waits startDelay seconds of scaled time, then invokes cb with userData if cb is set.
	/// </summary>
	private System.Collections.IEnumerator CODelayCall( float startDelay, DelayedCall cb, object userData )
	{
		yield return new WaitForSeconds( startDelay );

		if ( cb != null )
		{
			cb( userData );
		}
	}

	/// <summary>
	/// Seconds since the game start, read from Network.time when networked and Time.time otherwise,
	/// then multiplied by s_TimeScale.
	/// </summary>
	public static float time
	{
		get
		{
			if ( IsNetworked() )
			{
				return ( (float) Network.time - s_StartTime ) * s_TimeScale;
			}

			return ( Time.time - s_StartTime ) * s_TimeScale;
		}
	}

	void Awake()
	{
		if ( m_PlayerManager == null )
		{
			m_PlayerManager = GetComponent<PlayerManager_Marbles>();
		}

		if ( m_CoinManager == null )
		{
			m_CoinManager = GetComponent<CoinManager>();
		}

		if ( m_SpinnerManager == null )
		{
			m_SpinnerManager = GetComponent<SpinnerManager>();
		}

		if ( m_NetView == null )
		{
			m_NetView = GetComponent<NetworkView>();
		}
	}

	void Start()
	{
		if ( IsNetworked() )
		{
			return;
		}

		if ( m_PlayerManager.Init() )
		{
			LocalStartGame( Time.time );
		}
	}

	public void RunGame( object[] args )
	{
		Debug.Log( "Game_Marbles.RunGame()");

		// args[0] must be the JSON config and args[1] the view ID, or these casts throw.
		m_GameConfig = (SimpleJSON.JSONNode) args[0];

		m_NetView.enabled = true;
		m_NetView.viewID = (NetworkViewID) args[1];

		m_PlayerManager.Init( m_GameConfig );

		if ( Network.isServer )
		{
			StartCoroutine( CODelayCall( 3.0f, CBServerSyncPlayers, null ) );
			StartCoroutine( CODelayCall( 5.0f, CBServerSyncCoins, null ) );
			StartCoroutine( CODelayCall( 7.0f, CBServerStartGame, null ) );
		}
	}

	private void CBServerSyncPlayers( object userData )
	{
		m_PlayerManager.ServerSyncPlayerControllers();
	}

	private void CBServerSyncCoins( object userData )
	{
		m_CoinManager.SyncCoins();
		m_SpinnerManager.SyncSpinners();
	}

	private void CBServerStartGame( object userData )
	{
		ServerStartGame();
	}

	private void ServerStartGame()
	{
		Debug.Log( "ServerStartGame" );

		// The same start time is applied locally and sent to every other peer, so all their clocks
		// count from one value.
		float startTime = (float) Network.time;

		LocalStartGame( startTime );
		m_NetView.RPC( "RPC_StartGame", RPCMode.Others, startTime );
	}

	[RPC]
	private void RPC_StartGame( float startTime )
	{
		LocalStartGame( startTime );
	}

	private void LocalStartGame( float startTime )
	{
		Debug.Log( "LocalStartGame" );

		GUIPanels.Activate( "" );

		s_StartTime = startTime;

		GameObject[] gos = FindObjectsOfType<GameObject>();

		for ( int i = 0; i < gos.Length; i++ )
		{
			// Only root objects are messaged because BroadcastMessage also reaches their children,
			// so each object receives StartGame once.
			if ( gos[i].transform.parent == null )
			{
				gos[i].BroadcastMessage( "StartGame", SendMessageOptions.DontRequireReceiver );
			}
		}
	}

	public static bool IsNetworked()
	{
		return ( Network.isClient ) || ( Network.isServer );
	}

	private void ENTRYPOINT_QUERY( GameObject o )
	{
		o.SendMessage( "ENTRYPOINT_RESPONSE", this.gameObject, SendMessageOptions.RequireReceiver );
	}
}
