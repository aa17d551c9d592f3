// Stand-in for the Unity engine: coroutine handle and yield instructions (stepped by PlayerLoop on simulated time).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A running routine of a MonoBehaviour; yield it to wait until it ends.</summary>
    public sealed class Coroutine
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal bool done;
        internal object waitingFor;        // current yield value
        internal double resumeAt;          // for WaitForSeconds
        internal int lastStepFrame = -1;
        internal readonly List<Coroutine> waiters = new List<Coroutine>();

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }

        internal void Stop()
        {
            done = true;
            owner.coroutines.Remove(this);
        }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
}
