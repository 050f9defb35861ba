/*
 * Runs the start-screen flow as a three-state machine. Setup hides the start screen and moves
 * straight on. ShowStartScreen shows it and freezes the local player's movement. After a short
 * delay it leaves on a button press, or leaves on its own after a longer one, and on exit it
 * restores movement and shows the score screen. WaitToReset stays put until a "ResetGame" message
 * returns the machine to Setup.
 */
using UnityEngine;
using InControl;


public class StartGame_TIFSM : TIFSM
{
	enum StateNames
	{
		INVALID = -1,
		Setup,
		ShowStartScreen,
		WaitToReset,
		
		/// <summary>
		/// Used only as the count of real states, to size the state array.
		/// </summary>
		NUM_STATES,
	}
	
	public float m_EatInputDelay = 1f;
	public float m_AutoProgressDelay = 5f;
	
	public HUDLayers m_HudLayers;
	public GameObject m_StartScreen;
	public GameObject m_ScoreScreen;
	
	[System.Serializable]
	public class Setup_State : TIState
	{
		StartGame_TIFSM m_DerivedOwner;
		
		public override void Init( TIFSM owner )
		{
			base.Init( owner );
			m_DerivedOwner = owner as StartGame_TIFSM;
		}
		
		public override void Enter()
		{
			if ( m_DerivedOwner.m_HudLayers != null && m_DerivedOwner.m_StartScreen != null )
			{
				m_DerivedOwner.m_HudLayers.DisableLayer( m_DerivedOwner.m_StartScreen.name );
			}
			
			TransitionTo( (int)StateNames.ShowStartScreen );
		}
	}
	
	[System.Serializable]
	public class ShowStartScreen_State : TIState
	{
		StartGame_TIFSM m_DerivedOwner;
		float m_StartTime;
		InputDevice m_Input;
		
		public override void Init( TIFSM owner )
		{
			base.Init( owner );
			m_DerivedOwner = owner as StartGame_TIFSM;
			
			RegisterMessageHandler( "ResetGame", ResetHandler );
		}
		
		public override void Enter()
		{
			m_StartTime = Game_Marbles.time;
			
			if ( m_DerivedOwner.m_HudLayers != null && m_DerivedOwner.m_StartScreen != null )
			{
				m_DerivedOwner.m_HudLayers.EnableLayer( m_DerivedOwner.m_StartScreen.name );
			}
			
			// during the start state, just have the sticks local to the player idle
			PlayerController p = PlayerController.Fetch( m_DerivedOwner.gameObject );
			p.m_Movement.enabled = false;
			
			// The device is chosen by the player's index, so player 0 uses the first attached
			// controller. When no device has that index, m_Input keeps its earlier value, which is
			// null on first entry, and keyboard input is used instead.
			if ( InputManager.Devices.Count > p.m_PlayerIndex.m_Index )
			{
				m_Input = InputManager.Devices[ p.m_PlayerIndex.m_Index ];
			}
		}
		
		public override void Process()
		{
			float sinceStart = Game_Marbles.time - m_StartTime;
			
			// With the defaults of 1 and 5 seconds, a press at 0.5 s is ignored and one at 1.2 s
			// moves on; with no press, the state moves on once more than 5 s have passed.
			if ( sinceStart > m_DerivedOwner.m_EatInputDelay )
			{
				if ( m_Input != null )
				{
					// check inControl
					if ( m_Input.Action1.IsPressed || m_Input.Action2.IsPressed || m_Input.Action3.IsPressed || m_Input.Action4.IsPressed )
					{
						TransitionTo( (int)StateNames.WaitToReset );
					}
				}
				else
				{
					// Without a controller, any key or mouse button counts.
					if ( Input.anyKey )
					{
						TransitionTo( (int)StateNames.WaitToReset );
					}
				}
			}
			
			if ( sinceStart > m_DerivedOwner.m_AutoProgressDelay )
			{
				TransitionTo( (int)StateNames.WaitToReset );
			}
		}
		
		
		public override void Exit()
		{
			// re-enable stick movement
			PlayerController p = PlayerController.Fetch( m_DerivedOwner.gameObject );
			p.m_Movement.enabled = true;
			
			if ( m_DerivedOwner.m_HudLayers != null && m_DerivedOwner.m_ScoreScreen != null )
			{
				m_DerivedOwner.m_HudLayers.EnableLayer( m_DerivedOwner.m_ScoreScreen.name );
			}
		}
		
		void ResetHandler()
		{
			TransitionTo( (int)StateNames.Setup );
		}
		
	}
	
	[System.Serializable]
	public class WaitToReset_State : TIState
	{
		public override void Init( TIFSM owner )
		{
			base.Init( owner );
			
			RegisterMessageHandler( "ResetGame", ResetHandler );
		}
		
		void ResetHandler()
		{
			TransitionTo( (int)StateNames.Setup );
		}
	}
	
	protected override void InitStateMachine()
	{
		m_StateEnumerationType = typeof( StateNames );
		m_States = new TIState[ (int)StateNames.NUM_STATES ];
		
		m_States[(int)StateNames.Setup] = new Setup_State();
		m_States[(int)StateNames.ShowStartScreen] = new ShowStartScreen_State();
		m_States[(int)StateNames.WaitToReset] = new WaitToReset_State();
	
		// Each state gets its owner before the first transition, because Enter reads the
		// m_DerivedOwner that Init sets.
		foreach ( TIState s in m_States )
		{
			s.Init( this );
		}
		
		TransitionTo( (int)StateNames.Setup );
	}
}
