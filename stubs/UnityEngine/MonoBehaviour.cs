// Stand-in for UnityEngine.MonoBehaviour (Unity engine): messages, coroutines and Invoke.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken;
        internal bool m_Started;
        internal bool m_OnEnableCalled;
        internal readonly List<Coroutine> m_Coroutines = new List<Coroutine>();
        internal readonly List<InvokeEntry> m_Invokes = new List<InvokeEntry>();

        internal sealed class InvokeEntry
        {
            public string method;
            public float time;
        }

        public static void print(object message) => Debug.Log(message);

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var co = new Coroutine(this, routine);
            m_Coroutines.Add(co);
            co.Step();
            return co;
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutine((IEnumerator)EngineHost.Call(this, methodName));
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine co in m_Coroutines.ToArray()) co.Stop();
        }

        public void Invoke(string methodName, float time)
        {
            m_Invokes.Add(new InvokeEntry { method = methodName, time = Time.time + time });
        }
    }
}
