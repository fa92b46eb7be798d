// Stand-in for Unity's engine (host side), written for this project: runs coroutines (yield null,
// WaitForSeconds in scaled time, WaitForEndOfFrame, WaitForFixedUpdate, nested coroutines, custom yield
// instructions, async operations), Invoke/InvokeRepeating and plug-ins' next-frame callbacks, at the points of the frame
// where Unity does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace StandIn
{
    /// <summary>
    /// Holds coroutines, Invoke entries and next-frame callbacks in lists that the frame passes
    /// walk: StartCoroutine runs a routine to its first yield at once, Wait records what the
    /// yielded value waits for, and UpdatePass, FixedPass and EndOfFramePass each resume only the
    /// coroutines whose wait kind is ready. A coroutine whose owner is destroyed or inactive is
    /// marked done rather than resumed, and finished coroutines are dropped from the list after the
    /// update and end-of-frame passes.
    /// </summary>
    internal enum WaitKind
    {
        NextFrame,
        Seconds,
        EndOfFrame,
        FixedUpdate,
        Routine,
        Custom,
        Async,
    }

    internal sealed class InvokeEntry
    {
        public MonoBehaviour Owner;
        public string Method;
        public double Due;
        public double Rate;
        public bool Cancelled;
    }

    internal static class Scheduler
    {
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        private static readonly List<(int frame, Action action)> later = new List<(int, Action)>();
        private static bool inEndOfFrame;
        internal static long FixedSteps;

        internal static void Clear()
        {
            foreach (Coroutine c in coroutines)
            {
                c.m_Done = true;
            }
            coroutines.Clear();
            invokes.Clear();
            later.Clear();
            FixedSteps = 0;
            inEndOfFrame = false;
        }

        #region Coroutines

        internal static Coroutine Start(MonoBehaviour _owner, IEnumerator _routine, string _method)
        {
            if (_routine == null)
            {
                return null;
            }
            if (_owner.m_Destroyed || _owner.m_GameObject == null || !_owner.m_GameObject.m_ActiveInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + _owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { m_Owner = _owner, m_Routine = _routine, m_Method = _method };
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        /// <summary>Runs the coroutine to its next yield and records what it waits for.</summary>
        private static void Advance(Coroutine _co)
        {
            if (_co.m_Done)
            {
                return;
            }
            bool more;
            try
            {
                more = _co.m_Routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            if (_co.m_Done)
            {
                return;
            }
            if (!more)
            {
                Finish(_co);
                return;
            }
            Wait(_co, _co.m_Routine.Current);
        }

        private static void Finish(Coroutine _co)
        {
            _co.m_Done = true;
            if (_co.m_Waiters == null)
            {
                return;
            }
            var waiters = _co.m_Waiters;
            _co.m_Waiters = null;
            foreach (Coroutine waiter in waiters)
            {
                if (!waiter.m_Done && waiter.m_Kind == WaitKind.Routine && waiter.m_Target == _co)
                {
                    Advance(waiter);
                }
            }
        }

        private static void Wait(Coroutine _co, object _yielded)
        {
            _co.m_Mark = Time.s_FrameCount;
            _co.m_Target = null;
            _co.m_Custom = null;
            _co.m_Async = null;
            switch (_yielded)
            {
                case null:
                    _co.m_Kind = WaitKind.NextFrame;
                    break;
                case WaitForSeconds seconds:
                    _co.m_Kind = WaitKind.Seconds;
                    _co.m_Until = Time.s_Time + seconds.m_Seconds;
                    break;
                case WaitForEndOfFrame _:
                    _co.m_Kind = WaitKind.EndOfFrame;
                    _co.m_Mark = inEndOfFrame ? Time.s_FrameCount + 1 : Time.s_FrameCount;
                    break;
                case WaitForFixedUpdate _:
                    _co.m_Kind = WaitKind.FixedUpdate;
                    _co.m_FixedMark = FixedSteps;
                    break;
                case Coroutine other:
                    WaitFor(_co, other);
                    break;
                case AsyncOperation op:
                    _co.m_Kind = WaitKind.Async;
                    _co.m_Async = op;
                    break;
                case CustomYieldInstruction custom:
                    _co.m_Kind = WaitKind.Custom;
                    _co.m_Custom = custom;
                    break;
                case IEnumerator nested:
                    Coroutine child = Start(_co.m_Owner, nested, null);
                    if (child == null || child.m_Done)
                    {
                        // Finished at once: Unity resumes the caller on the next frame.
                        _co.m_Kind = WaitKind.NextFrame;
                    }
                    else
                    {
                        WaitFor(_co, child);
                    }
                    break;
                default:
                    _co.m_Kind = WaitKind.NextFrame;
                    break;
            }
        }

        private static void WaitFor(Coroutine _co, Coroutine _target)
        {
            if (_target.m_Done)
            {
                _co.m_Kind = WaitKind.NextFrame;
                return;
            }
            _co.m_Kind = WaitKind.Routine;
            _co.m_Target = _target;
            (_target.m_Waiters ?? (_target.m_Waiters = new List<Coroutine>())).Add(_co);
        }

        private static bool Alive(Coroutine _co)
        {
            if (_co.m_Done)
            {
                return false;
            }
            MonoBehaviour owner = _co.m_Owner;
            if (owner.m_Destroyed || owner.m_GameObject == null || !owner.m_GameObject.m_ActiveInHierarchy)
            {
                _co.m_Done = true;
                return false;
            }
            return true;
        }

        /// <summary>A plug-in's callback that the engine delivers in a later frame, after Update (e.g. the store's answer).</summary>
        internal static void NextFrame(Action _action)
        {
            later.Add((Time.s_FrameCount, _action));
        }

        /// <summary>After Update: callbacks due (NextFrame), coroutines waiting for the next frame, for seconds, or for a condition.</summary>
        internal static void UpdatePass()
        {
            var due = later.Where(l => Time.s_FrameCount > l.frame).ToArray();
            later.RemoveAll(l => Time.s_FrameCount > l.frame);
            foreach (var l in due)
            {
                try
                {
                    l.action();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (!Alive(co))
                {
                    continue;
                }
                bool ready = false;
                switch (co.m_Kind)
                {
                    case WaitKind.NextFrame:
                        ready = Time.s_FrameCount > co.m_Mark;
                        break;
                    case WaitKind.Seconds:
                        ready = Time.s_FrameCount > co.m_Mark && Time.s_Time + 1e-9 >= co.m_Until;
                        break;
                    case WaitKind.Routine:
                        ready = co.m_Target == null || co.m_Target.m_Done;
                        break;
                    case WaitKind.Custom:
                        ready = !KeepWaiting(co.m_Custom);
                        break;
                    case WaitKind.Async:
                        ready = co.m_Async.isDone;
                        break;
                }
                if (ready)
                {
                    Advance(co);
                }
            }
            coroutines.RemoveAll(c => c.m_Done);
        }

        private static bool KeepWaiting(CustomYieldInstruction _custom)
        {
            try
            {
                return _custom.keepWaiting;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return false;
            }
        }

        internal static void FixedPass()
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (Alive(co) && co.m_Kind == WaitKind.FixedUpdate && FixedSteps > co.m_FixedMark)
                {
                    Advance(co);
                }
            }
        }

        internal static void EndOfFramePass()
        {
            inEndOfFrame = true;
            try
            {
                foreach (Coroutine co in coroutines.ToArray())
                {
                    if (Alive(co) && co.m_Kind == WaitKind.EndOfFrame && co.m_Mark <= Time.s_FrameCount)
                    {
                        Advance(co);
                    }
                }
            }
            finally
            {
                inEndOfFrame = false;
            }
            coroutines.RemoveAll(c => c.m_Done);
        }

        /// <summary>StopCoroutine(string): only coroutines started by that method name.</summary>
        internal static void Stop(MonoBehaviour _owner, string _method)
        {
            foreach (Coroutine co in coroutines)
            {
                if (ReferenceEquals(co.m_Owner, _owner) && co.m_Method == _method)
                {
                    co.m_Done = true;
                }
            }
        }

        internal static void StopAll(MonoBehaviour _owner)
        {
            foreach (Coroutine co in coroutines)
            {
                if (ReferenceEquals(co.m_Owner, _owner))
                {
                    co.m_Done = true;
                }
            }
        }

        internal static void StopCoroutinesOn(GameObject _go)
        {
            foreach (Coroutine co in coroutines)
            {
                if (ReferenceEquals(co.m_Owner.m_GameObject, _go))
                {
                    co.m_Done = true;
                }
            }
        }

        #endregion

        #region Invoke

        internal static void Invoke(MonoBehaviour _owner, string _method, float _delay, float _rate)
        {
            if (Messages.FindByName(_owner.GetType(), _method) == null)
            {
                Debug.LogError("Trying to Invoke method: " + _owner.GetType().Name + "." + _method + " couldn't be called.");
                return;
            }
            invokes.Add(new InvokeEntry { Owner = _owner, Method = _method, Due = Time.s_Time + Math.Max(0f, _delay), Rate = _rate });
        }

        /// <summary>Invokes run on disabled behaviours and inactive objects too (as in Unity); destroy cancels.</summary>
        internal static void InvokePass()
        {
            foreach (InvokeEntry e in invokes.ToArray())
            {
                if (e.Cancelled)
                {
                    continue;
                }
                if (e.Owner.m_Destroyed)
                {
                    e.Cancelled = true;
                    continue;
                }
                if (Time.s_Time + 1e-9 < e.Due)
                {
                    continue;
                }
                if (e.Rate > 0)
                {
                    e.Due += e.Rate;
                    if (e.Due < Time.s_Time)
                    {
                        e.Due = Time.s_Time + e.Rate;
                    }
                }
                else
                {
                    e.Cancelled = true;
                }
                var method = Messages.FindByName(e.Owner.GetType(), e.Method);
                Messages.Call(e.Owner, method, Messages.ArgsFor(method, null));
            }
            invokes.RemoveAll(e => e.Cancelled);
        }

        internal static void Kill(MonoBehaviour _owner)
        {
            StopAll(_owner);
            foreach (InvokeEntry e in invokes)
            {
                if (ReferenceEquals(e.Owner, _owner))
                {
                    e.Cancelled = true;
                }
            }
        }

        #endregion
    }
}
