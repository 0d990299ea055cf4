// Stand-in for Unity's coroutine types: Coroutine, YieldInstruction, WaitForSeconds(Realtime), WaitUntil,
// WaitWhile, WaitForEndOfFrame, CustomYieldInstruction. StandIn.Engine runs them each frame.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Coroutine holds a routine's wait state (nested enumerator stack, resume frame or game time,
    /// awaited coroutine); custom waits answer MoveNext with keepWaiting.
    /// </summary>
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_owner;
        internal IEnumerator m_routine;
        internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
        internal bool m_done;
        internal int m_resume_frame;          // resume at this frame or later
        internal float m_resume_time = -1f;   // WaitForSeconds: game time to reach
        internal bool m_end_of_frame;         // WaitForEndOfFrame
        internal Coroutine m_wait_for;        // a nested Coroutine
        internal Coroutine() { }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_seconds;
        public WaitForSeconds(float seconds) { m_seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_predicate;
        public WaitUntil(Func<bool> predicate) { m_predicate = predicate; }
        public override bool keepWaiting => !m_predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_predicate;
        public WaitWhile(Func<bool> predicate) { m_predicate = predicate; }
        public override bool keepWaiting => m_predicate();
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        public float waitTime;
        float m_end = -1f;
        public WaitForSecondsRealtime(float time) { waitTime = time; }
        public override bool keepWaiting
        {
            get
            {
                // This realtime is game time plus time spent in the current frame, unlike Unity's
                // wall clock.
                if (m_end < 0f) m_end = Time.realtimeSinceStartup + waitTime;
                if (Time.realtimeSinceStartup < m_end) return true;
                m_end = -1f;
                return false;
            }
        }
    }
}
