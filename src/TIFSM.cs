/*
 * Runs a frame-driven finite state machine on a MonoBehaviour. Start calls the subclass's
 * InitStateMachine to fill m_States and m_StateEnumerationType. Update then calls Process on the
 * current state each frame, and TransitionTo performs the exit and enter steps immediately. State
 * ids are indexes into m_States, with -1 meaning no state. State objects reach back through
 * TransitionTo, so a transition can start from inside Enter or Process.
 */
using UnityEngine;
using System;
using System.Reflection;

public class TIFSM : MonoBehaviour 
{
    [SerializeField]
    public bool m_Debug = false;

    /// <summary>
    /// Stays -1 until the first transition, and Update does nothing while it is -1.
    /// </summary>
    protected int m_CurrentState = -1;
    /// <summary>
    /// Pending target, where -1 means none. DoTransition resets it to -1 before calling Enter so
    /// that Enter can request another transition.
    /// </summary>
    protected int m_TransitionState = -1;

    protected TIState[] m_States;
    protected Type m_StateEnumerationType;

    public void TransitionTo(int stateId)
    {
        m_TransitionState = stateId;

        if (m_Debug)
        {
            Debug.Log("[" + GetType().Name + "] TransitionTo [" + ResolveStateName(m_TransitionState) + "]");
        }

        DoTransition();
    }

    protected virtual void InitStateMachine()
    {
        Debug.LogError("You should be overriding this method!");
    }

    protected string ResolveStateName(int stateId)
    {
        MemberInfo[] members = m_StateEnumerationType.GetMembers(BindingFlags.Static | BindingFlags.Public);

        foreach (MemberInfo info in members)
        {
            Debug.Log(info.Name);
        }

        if (stateId < 0) return "INVALID_STATE_ID";
        // Offsets by one, taking the first static member as INVALID, so id 0 maps to the second
        // member.
        if (stateId + 1 >= members.Length) return "INVALID_STATE_ID";     

        return members[stateId + 1].Name;
    }

	void Start ()
	{
		InitStateMachine();
	}

	void Update ()
	{
        if (m_CurrentState != -1)
        {
            ProcessState(m_CurrentState);
        }
	}

    private void DoTransition()
    {
        int transitionWatchDogTimer = 0;

        // A transition requested inside Exit or Enter runs through TransitionTo's own nested
        // DoTransition call. The cap of 100 counts only the passes of this call.
        while (m_TransitionState > -1)
        {
            if (m_TransitionState > -1)
                ExitState(m_CurrentState);

            if (m_TransitionState > -1)
            {
                m_CurrentState = m_TransitionState;
                m_TransitionState = -1;

                EnterState(m_CurrentState); 
            }

            transitionWatchDogTimer++;
            if (transitionWatchDogTimer > 100)
            {
                Debug.LogWarning("Hit process cap for the frame!");
                break;
            }
        }
    }

    private void EnterState(int stateId)
    {
        if (ValidStateId(stateId))
            m_States[stateId].Enter();
    }

    private void ProcessState(int stateId)
    {
        if (ValidStateId(stateId))
            m_States[stateId].Process();
    }

    private void ExitState(int stateId)
    {
        if (ValidStateId(stateId))
            m_States[stateId].Exit();
    }

    private bool ValidStateId(int stateId)
    {
        // Ids outside the array, including -1, are ignored by the enter, process and exit steps.
        if (stateId < 0 || stateId >= m_States.Length) return false;
        return true;
    }


    /// <summary>
    /// Passes a named message to the current state's registered handler, and does nothing when no
    /// states have been built.
    /// </summary>
    public void ProcessMessage(string messageName)
    {
       
        if (m_States == null)
        {
            return;
        }
        if (m_States[m_CurrentState] == null)
        {
            return;
        }
        
        TIState state = m_States[m_CurrentState];
        state.ProcessMessage(messageName);
        
    }
}
