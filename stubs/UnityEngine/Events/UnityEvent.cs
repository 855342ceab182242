// Stand-in for UnityEngine.Events.UnityEvent and UnityAction (Unity engine).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public abstract class UnityEventBase
    {
        // Listeners added at run time, which the engine does not serialize.
        [NonSerialized] private List<Delegate> m_Calls;

        protected void AddCall(Delegate call)
        {
            if (m_Calls == null) m_Calls = new List<Delegate>();
            m_Calls.Add(call);
        }

        public void RemoveAllListeners()
        {
            m_Calls?.Clear();
        }

        // A copy, so a listener may add or remove listeners while the event runs.
        protected Delegate[] GetCalls()
        {
            return m_Calls == null ? Array.Empty<Delegate>() : m_Calls.ToArray();
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => AddCall(call);

        public void Invoke()
        {
            foreach (Delegate call in GetCalls()) ((UnityAction)call)();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => AddCall(call);

        public void Invoke(T0 arg0)
        {
            foreach (Delegate call in GetCalls()) ((UnityAction<T0>)call)(arg0);
        }
    }
}
