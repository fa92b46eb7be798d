// Stand-in for Unity's engine (coroutine yield instructions and AsyncOperation), written for this project: the
// values a coroutine may yield; StandIn.Scheduler decides when the coroutine goes on.
using System;
using System.Collections;
using System.Collections.Generic;
using StandIn;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    /// <summary>A running coroutine (returned by StartCoroutine; yield it to wait until it ends).</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Routine;
        internal string m_Method;
        internal bool m_Done;
        internal WaitKind m_Kind;
        internal int m_Mark;
        internal long m_FixedMark;
        internal double m_Until;
        internal Coroutine m_Target;
        internal CustomYieldInstruction m_Custom;
        internal AsyncOperation m_Async;
        internal List<Coroutine> m_Waiters;

        internal Coroutine()
        {
        }
    }

    /// <summary>Waits for the given seconds of scaled game time (Time.timeScale 0 waits forever).</summary>
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    /// <summary>Resumes after LateUpdate of the current frame.</summary>
    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    /// <summary>Resumes after the next FixedUpdate step.</summary>
    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    /// <summary>A yield instruction that waits while keepWaiting is true (checked each frame after Update).</summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current => null;

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public virtual void Reset()
        {
        }
    }

    /// <summary>An operation that finishes later; a coroutine yielding it resumes once isDone is true (polled each
    /// frame after Update). Subclasses (web requests, loads) override isDone/progress or call Complete().</summary>
    public class AsyncOperation : YieldInstruction
    {
        private bool done;
        private Action<AsyncOperation> completedHandlers;

        public virtual bool isDone => done;

        /// <summary>Marks the operation done and raises completed.</summary>
        protected internal void Complete()
        {
            if (done)
            {
                return;
            }
            done = true;
            InvokeCompletionEvent();
        }

        /// <summary>Raises completed (for subclasses that track isDone themselves).</summary>
        protected void InvokeCompletionEvent()
        {
            Action<AsyncOperation> handlers = completedHandlers;
            completedHandlers = null;
            if (handlers == null)
            {
                return;
            }
            try
            {
                handlers(this);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }
}
