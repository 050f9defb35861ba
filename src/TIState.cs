/*
 * Base class for a state. TIFSM calls Init once with its owner, then calls Enter, Process each
 * frame, and Exit around transitions. Named messages are forwarded to handlers registered in a
 * per-state dictionary.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class TIState
{
    public delegate void MessageHandler();

    protected TIFSM m_Owner;

    /// <summary>
    /// Keyed by message name. The first handler registered for a name stays, and later
    /// registrations for that name are ignored.
    /// </summary>
    protected Dictionary<string, MessageHandler> m_RegisteredMessageHandlers = new Dictionary<string,MessageHandler>();

    /// <summary>
    /// This is called once per state when initializing the state machine.
    /// </summary>
    /// <param name="owner"></param>
    public virtual void Init(TIFSM owner)
    {
        m_Owner = owner;
    }

    public virtual void Enter()
    {
    }

    public virtual void Process()
    {
    }

    public virtual void Exit()
    {
    }

    protected void TransitionTo(int stateId)
    {
        m_Owner.TransitionTo(stateId);
    }

    protected void RegisterMessageHandler(string message, MessageHandler handler)
    {
        MessageHandler registeredHandler = null;
        if (m_RegisteredMessageHandlers.TryGetValue(message, out registeredHandler))
        {
            return;
        }
        m_RegisteredMessageHandlers.Add(message, handler);
    }

    public void ProcessMessage(string message)
    {
        MessageHandler registeredHandler = null;
        // Unknown messages are dropped, and a name registered with a null handler is skipped.
        if (!m_RegisteredMessageHandlers.TryGetValue(message, out registeredHandler))
        {
            return;
        }

        if (registeredHandler != null)
        {
            registeredHandler();
        }
    }
}
