// Stand-in for Unity's engine (MonoBehaviour), written for this project: the game's scripts. Messages are
// found by name (StandIn.Messages) and sent by the player loop; coroutines and Invoke run on its scheduler.
using System.Collections;
using StandIn;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken;
        internal bool m_EnabledNotified;
        internal bool m_Started;
        internal bool m_StartQueued;

        #region Coroutines

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Scheduler.Start(this, routine, null);
        }

        /// <summary>Stops only coroutines that were started with this method name (as in Unity).</summary>
        public void StopCoroutine(string methodName)
        {
            Scheduler.Stop(this, methodName);
        }

        public void StopAllCoroutines()
        {
            Scheduler.StopAll(this);
        }

        #endregion

        #region Invoke

        /// <summary>Calls the method by name after time seconds of scaled game time.</summary>
        public void Invoke(string methodName, float time)
        {
            Scheduler.Invoke(this, methodName, time, 0f);
        }

        #endregion
    }
}
