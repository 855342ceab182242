// Stand-in for UnityEngine.MonoBehaviour (Unity engine): messages, coroutines and Invoke.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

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
            public float repeat;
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

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null) routine.Stop();
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine co in m_Coroutines.Where(c => c.m_Routine == routine).ToArray()) co.Stop();
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine co in m_Coroutines.ToArray()) co.Stop();
        }

        public void Invoke(string methodName, float time) => InvokeRepeating(methodName, time, 0f);

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            m_Invokes.Add(new InvokeEntry { method = methodName, time = Time.time + time, repeat = repeatRate });
        }

        public void CancelInvoke() => m_Invokes.Clear();

        public void CancelInvoke(string methodName) => m_Invokes.RemoveAll(i => i.method == methodName);

        public bool IsInvoking() => m_Invokes.Count > 0;

        public bool IsInvoking(string methodName) => m_Invokes.Exists(i => i.method == methodName);
    }
}
