// Stand-in for Unity's coroutine types (Unity engine): Coroutine, yield instructions, AsyncOperation.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Coroutine
    {
        private readonly MonoBehaviour m_Owner;
        private readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        private object m_Wait;
        private float m_ResumeAt;
        private int m_YieldFrame;
        internal bool m_Done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_Owner = owner;
            m_Stack.Push(routine);
        }

        internal void Stop()
        {
            m_Done = true;
            m_Owner.m_Coroutines.Remove(this);
        }

        // Called by the frame loop after Update.
        internal void Tick()
        {
            if (m_Done) return;
            bool ready;
            switch (m_Wait)
            {
                case WaitForSeconds _: ready = Time.time >= m_ResumeAt; break;
                case Coroutine c: ready = c.m_Done; break;
                case AsyncOperation op: ready = op.isDone; break;
                default: ready = Time.frameCount > m_YieldFrame; break;
            }
            if (ready) Step();
        }

        internal void Step()
        {
            while (!m_Done)
            {
                IEnumerator top = m_Stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Stop();
                    return;
                }
                if (!more)
                {
                    m_Stack.Pop();
                    if (m_Stack.Count == 0)
                    {
                        Stop();
                        return;
                    }
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested)
                {
                    m_Stack.Push(nested);
                    continue;
                }
                m_Wait = current;
                m_YieldFrame = Time.frameCount;
                if (current is WaitForSeconds ws) m_ResumeAt = Time.time + ws.m_Seconds;
                return;
            }
        }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    /// <summary>
    /// Unlike Unity's AsyncOperation, this one has only isDone, which turns true when Complete is
    /// called; there is no progress, priority or completed event.
    /// </summary>
    public class AsyncOperation
    {
        public bool isDone { get; private set; }

        internal void Complete() => isDone = true;
    }
}
