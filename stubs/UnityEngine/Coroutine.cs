// Stand-in for Unity's coroutine types (Unity engine): Coroutine, yield instructions, AsyncOperation.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly IEnumerator m_Routine;
        private readonly MonoBehaviour m_Owner;
        private readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        private object m_Wait;
        private float m_ResumeAt;
        private int m_YieldFrame;
        internal bool m_Done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_Owner = owner;
            m_Routine = routine;
            m_Stack.Push(routine);
        }

        internal void Stop()
        {
            m_Done = true;
            m_Owner.m_Coroutines.Remove(this);
        }

        // Called by the frame loop; endOfFrame is true in the end-of-frame pass.
        internal void Tick(bool endOfFrame)
        {
            if (m_Done) return;
            bool ready;
            switch (m_Wait)
            {
                case WaitForEndOfFrame _: ready = endOfFrame; break;
                case WaitForSeconds _: ready = !endOfFrame && Time.time >= m_ResumeAt; break;
                case WaitForSecondsRealtime _: ready = !endOfFrame && Time.unscaledTime >= m_ResumeAt; break;
                case Coroutine c: ready = !endOfFrame && c.m_Done; break;
                case AsyncOperation op: ready = !endOfFrame && op.isDone; break;
                default: ready = !endOfFrame && Time.frameCount > m_YieldFrame; break;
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
                if (current is WaitForSecondsRealtime wr) m_ResumeAt = Time.unscaledTime + wr.waitTime;
                return;
            }
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current => null;

        public bool MoveNext() => keepWaiting;

        public virtual void Reset()
        {
        }
    }

    public class WaitForSecondsRealtime : YieldInstruction
    {
        public float waitTime { get; set; }

        public WaitForSecondsRealtime(float time)
        {
            waitTime = time;
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> m_Predicate;

        public WaitUntil(Func<bool> predicate)
        {
            m_Predicate = predicate;
        }

        public override bool keepWaiting => !m_Predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> m_Predicate;

        public WaitWhile(Func<bool> predicate)
        {
            m_Predicate = predicate;
        }

        public override bool keepWaiting => m_Predicate();
    }

    public class AsyncOperation : YieldInstruction
    {
        private bool m_IsDone;

        public bool isDone => m_IsDone;

        public float progress => m_IsDone ? 1f : 0f;

        public bool allowSceneActivation { get; set; } = true;

        public int priority { get; set; }

        public event Action<AsyncOperation> completed;

        internal void Complete()
        {
            m_IsDone = true;
            completed?.Invoke(this);
        }
    }
}
