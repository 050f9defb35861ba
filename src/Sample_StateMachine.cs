/*
 * Drives a looping target-selection cycle as a TIFSM subclass. Each state object is built in
 * InitStateMachine and bound to this owner, then reads and writes the shared public fields below.
 * Setup waits a random number of frames. FindAllPlayers records the position and then either
 * clears the closest-object result or moves on. FlagCarrier picks the flag carrier when one is
 * set; otherwise VerifyClosestFound keeps the closest object only if it lies within
 * m_InterestedRadius. Wait then pauses five frames before returning to FindAllPlayers. A
 * transition made inside Enter runs at once, so FlagCarrier and VerifyClosestFound are passed
 * through within the same frame.
 */
using UnityEngine;
using System;

public class Sample_StateMachine : TIFSM 
{
    [SerializeField]
	public Vector3 m_Position;

    [SerializeField]
	public GameObject m_ClosestObject;

    /// <summary>
    /// FindAllPlayers sets this to float.MaxValue when it finds nothing, so the radius test in
    /// VerifyClosestFound then fails for any finite radius.
    /// </summary>
    [SerializeField]
	public float m_ClosestDistance;
 
    [SerializeField]
	public GameObject m_FlagCarrierObject;

    /// <summary>
    /// A closest object counts only when it is strictly nearer than this; a distance equal to the
    /// radius is rejected.
    /// </summary>
    [SerializeField]
	public float m_InterestedRadius;
    /// <summary>
    /// Result of each cycle: the flag carrier, the closest object within range, or null.
    /// </summary>
    [SerializeField]
	public GameObject m_InterestedObject;


    protected override void InitStateMachine()
    {
        // Must be set before the first TransitionTo, because debug logging resolves state names
        // through this enum type.
        m_StateEnumerationType = typeof(StateNames);
        // Sized from NUM_STATES, so each StateNames value from Setup to Wait indexes one slot. A
        // new state needs an enum entry before NUM_STATES and an assignment here.
        m_States = new TIState[(int)StateNames.NUM_STATES];
        m_States[(int)StateNames.Setup] = new Setup_State();  
        m_States[(int)StateNames.FindAllPlayers] = new FindAllPlayers_State();  
        m_States[(int)StateNames.FlagCarrier] = new FlagCarrier_State();  
        m_States[(int)StateNames.VerifyClosestFound] = new VerifyClosestFound_State();  
        m_States[(int)StateNames.Wait] = new Wait_State();

        // Every state must get its owner before any transition, because Enter and Process use
        // m_Owner and the cached derived owner.
        foreach (TIState state in m_States) 
        { 
            state.Init(this);
        }

        // m_CurrentState is still -1 here, so the exit step is skipped and only Setup.Enter runs.
        TransitionTo((int)StateNames.Setup);
    }

    /////////////////////////////////////////////////////////////
    #region ------------------------------------- Bare State Example.
    [System.Serializable]
    public class BareExample_State : TIState 
    { 
        public override void Init(TIFSM owner)
        {
            base.Init(owner);

            //------------------------------------
            // Put one time initializations here.
            //------------------------------------
        }

        public override void Enter()
        {
            //------------------------------------
            // This is called first upon entering a state.
            //------------------------------------
        }

        public override void Process()
        {
            //------------------------------------
            // This is called after Enter() and in each subsequent frame until the state is
            // Exited.
            //------------------------------------
        }

        public override void Exit()
        {
            //------------------------------------
            // This is called once upon exiting a state.
            //------------------------------------
        }
    }
    #endregion
    /////////////////////////////////////////////////////////////

    /////////////////////////////////////////////////////////////
    #region ------------------------------------- Setup State
    [System.Serializable]
    public class Setup_State : TIState 
    { 
        [SerializeField]
        public int m_MinFramesToDelay;

        [SerializeField]
        public int m_MaxFramesToDelay;

        [SerializeField]
        public int m_FramesToDelay;

        private int HitCount;

        public override void Init(TIFSM owner)
        {
            base.Init(owner);
        }

        public override void Enter()
        {        
            // Random.Range with ints excludes its upper bound, so adding one makes the maximum
            // reachable: min 2 and max 4 give 2, 3 or 4.
            m_FramesToDelay = UnityEngine.Random.Range(m_MinFramesToDelay, m_MaxFramesToDelay + 1);

            HitCount = 0;
        }

        public override void Process()
        {
            // Counts Process calls since Enter. With a delay of 3, calls one to three wait and the
            // fourth transitions, so the state lasts the delay plus one call.
            HitCount++;
            if (HitCount > m_FramesToDelay)
            {
                m_Owner.TransitionTo((int)StateNames.FindAllPlayers);
                return;
            }
        }
    }
    #endregion
    /////////////////////////////////////////////////////////////

    /////////////////////////////////////////////////////////////
    #region ------------------------------------- FindAllPlayers State
    [System.Serializable]
    public class FindAllPlayers_State : TIState 
    { 
        /// <summary>
        /// Typed owner cached in Init, used to write the shared fields that the TIFSM base type
        /// doesn't expose.
        /// </summary>
        private Sample_StateMachine m_DerivedOwner;
        private GameObject entityTrackerObject = null;

        public override void Init(TIFSM owner)
        {
            base.Init(owner);
            m_DerivedOwner = owner as Sample_StateMachine;
        }

        public override void Process()
        {
            m_DerivedOwner.m_Position = m_Owner.transform.position;

            // Without a tracker object the closest result is cleared and no transition happens, so
            // Process runs again next frame.
            if (entityTrackerObject == null)
            {
                Fail();
                return;
            }

			m_Owner.TransitionTo((int)StateNames.FlagCarrier);
        }

        /// <summary>
        /// Resets the closest-object pair so that VerifyClosestFound yields null for any finite
        /// radius.
        /// </summary>
        private void Fail() {
            m_DerivedOwner.m_ClosestObject = null;
            m_DerivedOwner.m_ClosestDistance = float.MaxValue;
        }
    }
    #endregion
    /////////////////////////////////////////////////////////////

    /////////////////////////////////////////////////////////////
    #region ------------------------------------- FlagCarrier State
    [System.Serializable]
    public class FlagCarrier_State : TIState 
    { 
        private Sample_StateMachine m_DerivedOwner;

        public override void Init(TIFSM owner)
        {
            base.Init(owner);
            m_DerivedOwner = owner as Sample_StateMachine;
        }

        public override void Enter()
        {
            // The decision is made inside Enter, so this state is passed through in the same frame
            // it is entered; the flag carrier takes priority over distance.
            if (m_DerivedOwner.m_FlagCarrierObject != null)
            {
                m_DerivedOwner.m_InterestedObject = m_DerivedOwner.m_FlagCarrierObject;
                m_Owner.TransitionTo((int)StateNames.Wait);
            }
            else
            {
                m_Owner.TransitionTo((int)StateNames.VerifyClosestFound);
            }
        }
    }
    #endregion
    /////////////////////////////////////////////////////////////

    /////////////////////////////////////////////////////////////
    #region ------------------------------------- VerifyClosestFound State
    [System.Serializable]
    public class VerifyClosestFound_State : TIState 
    { 
        private Sample_StateMachine m_DerivedOwner;

        public override void Init(TIFSM owner)
        {
            base.Init(owner);
            m_DerivedOwner = owner as Sample_StateMachine;
        }

        public override void Enter()
        {
            // Strict comparison: with a radius of 10, a distance of 9.9 keeps the object and a
            // distance of 10 clears it.
            if (m_DerivedOwner.m_ClosestDistance < m_DerivedOwner.m_InterestedRadius)
            {
                m_DerivedOwner.m_InterestedObject = m_DerivedOwner.m_ClosestObject;
            }
            else
            {
                m_DerivedOwner.m_InterestedObject = null;                
            }

            m_Owner.TransitionTo((int)StateNames.Wait);
        }
    }
    #endregion
    /////////////////////////////////////////////////////////////

    /////////////////////////////////////////////////////////////
    #region ------------------------------------- Wait State
    [System.Serializable]
    public class Wait_State : TIState 
    { 
        /// <summary>
        /// Frame number at which Wait was entered, compared against Time.frameCount on each Process
        /// call.
        /// </summary>
        int m_StartFrame;
        int m_FramesToDelay = 5;

        public override void Init(TIFSM owner)
        {
            base.Init(owner);
        }
        
        public override void Enter()
        {
            m_StartFrame = Time.frameCount;
        }

        public override void Process()
        {
            // If Wait is entered during frame N, the difference reaches 5 at frame N+5, and
            // Process returns to FindAllPlayers then.
            if (Time.frameCount - m_StartFrame >= m_FramesToDelay)
            {
                m_Owner.TransitionTo((int)StateNames.FindAllPlayers);
            }
        }
    }
    #endregion
    /////////////////////////////////////////////////////////////

	
	private enum StateNames
	{
		/// <summary>
		/// Placeholder placed before the first real state. ResolveStateName's offset of one assumes
		/// it is the first member returned.
		/// </summary>
		INVALID = -1,

        Setup,
        FindAllPlayers,
        FlagCarrier,
        VerifyClosestFound,
        Wait,
		/// <summary>
		/// Count of the real states, used to size m_States; it must stay last.
		/// </summary>
		NUM_STATES
	};
}
