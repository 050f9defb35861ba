/*
 * Sets up a state machine with a single state, Uninitialized, and enters it at once. That state's
 * Enter, Process and Exit are empty, so the machine stays there without effect.
 */
using System;
using UnityEngine;
using SimpleJSON;
using InControl;
using NetworkingShim;

public class Game_TIFSM : TIFSM
{
    NetworkView m_NetView;

    protected override void InitStateMachine()
    {
        m_StateEnumerationType = typeof(StateNames);

        //=====================================================
        // All available states...
        m_States = new TIState[(int)StateNames.NUM_STATES];
        m_States[(int)StateNames.Uninitialized] = new Uninitialized_State();
        //=====================================================
        
        foreach (var e in m_States)
        {
            // Each state is given its owner before the first transition, so Init runs before
            // Enter.
            e.Init(this);
        }

        // Set state to start unitialized
        TransitionTo((int)StateNames.Uninitialized);
    }

    //=====================================================================================
    //StateMachine Begin...

    [Serializable]
    class Uninitialized_State : TIState
    {
    	StartGame_TIFSM m_DerivedOwner;
    	float m_StartTime;
    	InputDevice m_Input;
    
    	public override void Init(TIFSM owner)
    	{
    		base.Init(owner);
    		m_DerivedOwner = owner as StartGame_TIFSM;
    	}
    
    	public override void Enter()
    	{ }
    
    	public override void Process()
    	{ }
    
    	public override void Exit()
    	{ }
    }

    private enum StateNames
    {
        INVALID = -1,

        //Define States here
        Uninitialized, 

        /// <summary>
        /// NUM_STATES is 1 and sizes m_States.
        /// </summary>
        NUM_STATES
    }
    //=====================================================================================
}
