// Stand-in for the Unity engine: UnityEngine.Events (UnityAction delegates and UnityEvent with listeners).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>
    /// Listener list shared by the UnityEvent classes. Listeners added in code (and those the host
    /// wires in place of the Inspector) run in the order added; Invoke works on a snapshot, so a
    /// listener may add listeners while it runs. Instantiate copies the listeners, as Unity
    /// copies the Inspector's persistent calls, re-pointed at the clone (Cloner in stubs/Unity/Core).
    /// </summary>
    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized] private List<Delegate> calls;

        private List<Delegate> Calls => calls ??= new List<Delegate>();
        internal List<Delegate> Listeners => Calls;

        protected void Add(Delegate d) { if (d != null) Calls.Add(d); }
        protected Delegate[] Snapshot() => Calls.ToArray();
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);
        public void Invoke() { foreach (Delegate d in Snapshot()) ((UnityAction)d)(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void Invoke(T0 arg0) { foreach (Delegate d in Snapshot()) ((UnityAction<T0>)d)(arg0); }
    }
}
