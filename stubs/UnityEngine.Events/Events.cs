// Stand-in for Unity's UnityEngine.Events: UnityAction delegates and UnityEvent with run-time listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    // Listeners are run-time ones, as AddListener's are in Unity: a clone made by Instantiate starts without them.
    public abstract class UnityEventBase<TAction> where TAction : Delegate
    {
        [NonSerialized] List<TAction> m_Calls;
        List<TAction> Calls { get { return m_Calls ??= new List<TAction>(); } }

        public void AddListener(TAction call) { Calls.Add(call); }
        // The listeners as they are when Invoke starts: ones added or removed meanwhile count from the next Invoke.
        protected TAction[] Listeners() { return Calls.ToArray(); }
    }

    public class UnityEvent : UnityEventBase<UnityAction>
    {
        public void Invoke() { foreach (var call in Listeners()) call(); }
    }

    public class UnityEvent<T0> : UnityEventBase<UnityAction<T0>>
    {
        public void Invoke(T0 arg0) { foreach (var call in Listeners()) call(arg0); }
    }

    public class UnityEvent<T0, T1> : UnityEventBase<UnityAction<T0, T1>>
    {
        public void Invoke(T0 arg0, T1 arg1) { foreach (var call in Listeners()) call(arg0, arg1); }
    }
}
