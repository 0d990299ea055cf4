// Stand-in for UnityEngine.Events: UnityAction delegates and UnityEvent / UnityEvent<T> (runtime listeners only).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    /// <summary>Listeners in the order added; Invoke calls a snapshot, so listeners may add or remove during a call.</summary>
    public abstract class UnityEventBase
    {
        readonly List<Delegate> m_calls = new List<Delegate>();

        protected void Add(Delegate call) { if (call != null) m_calls.Add(call); }
        protected void Remove(Delegate call) { m_calls.RemoveAll(d => d.Equals(call)); }
        protected Delegate[] Calls() { return m_calls.ToArray(); }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { Add(call); }
        public void RemoveListener(UnityAction call) { Remove(call); }
        public void Invoke() { foreach (var d in Calls()) ((UnityAction)d)(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { Add(call); }
        public void RemoveListener(UnityAction<T0> call) { Remove(call); }
        public void Invoke(T0 arg0) { foreach (var d in Calls()) ((UnityAction<T0>)d)(arg0); }
    }
}
