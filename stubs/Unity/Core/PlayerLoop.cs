// Stand-in for the Unity engine: the player loop (scene roots, lifecycle by reflection, coroutines, deferred destroys).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class PlayerLoop
    {
        /// <summary>
        /// Each frame advances the clock by this one step, while Unity's frame time follows the
        /// real frame rate; only Unity's default fixed step is also 0.02 s.
        /// </summary>
        internal const float Step = 0.02f;
        internal static int frame;
        internal static bool inFrame;
        /// <summary>While above 0 (a scene being built), new objects get no Awake/OnEnable until the build ends.</summary>
        internal static int suspend;
        internal static readonly List<Transform> RootTransforms = new List<Transform>();
        private static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        private static readonly List<Coroutine> running = new List<Coroutine>();
        private static readonly List<(Object obj, double at)> destroyQueue = new List<(Object, double)>();
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Simulated time: frames times the fixed step, never the wall clock.</summary>
        internal static double Now => frame * 0.02;

        internal static void AddRoot(GameObject go)
        {
            if (!go.isAsset && !go.destroyed && !RootTransforms.Contains(go.transform)) RootTransforms.Add(go.transform);
        }

        internal static void RemoveRoot(GameObject go) => RootTransforms.Remove(go.transform);

        internal static bool IsLive(GameObject go) => go is not null && !go.destroyed && !go.isAsset && go.activeInHierarchy;

        /// <summary>Scene objects in hierarchy order (depth first from the roots).</summary>
        internal static IEnumerable<GameObject> SceneObjects(bool includeInactive)
        {
            var stack = new Stack<Transform>(RootTransforms.AsEnumerable().Reverse());
            while (stack.Count > 0)
            {
                Transform t = stack.Pop();
                GameObject go = t.gameObject;
                if (go.destroyed || (!includeInactive && !go.activeSelfValue)) continue;
                yield return go;
                for (int i = t.children.Count - 1; i >= 0; i--) stack.Push(t.children[i]);
            }
        }

        // ---- lifecycle messages ----

        private static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo m)) return m;
            for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(Object); t = t.BaseType)
                m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            return methods[(type, name)] = m;
        }

        internal static bool Has(object target, string name) => FindMethod(target.GetType(), name) != null;

        /// <summary>Calls the message method if the script declares it; an exception is logged, as Unity does.</summary>
        internal static object Send(object target, string name)
        {
            MethodInfo m = FindMethod(target.GetType(), name);
            if (m == null) return null;
            try { return m.Invoke(target, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            return null;
        }

        /// <summary>Brings the behaviours of go (and its children) in line with its state: Awake, OnEnable, OnDisable.</summary>
        internal static void Refresh(GameObject go, bool recursive = true)
        {
            if (suspend > 0 || go is null) return;
            Engine.InstallOnce();
            foreach (Component c in go.components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.destroyed) continue;
                if (IsLive(go))
                {
                    if (!mb.awoken) { mb.awoken = true; behaviours.Add(mb); Send(mb, "Awake"); }
                    if (mb.enabledValue && !mb.onEnabled && IsLive(go) && !mb.destroyed) { mb.onEnabled = true; Send(mb, "OnEnable"); }
                    else if (!mb.enabledValue && mb.onEnabled) { mb.onEnabled = false; Send(mb, "OnDisable"); }
                }
                else
                {
                    if (mb.onEnabled) { mb.onEnabled = false; Send(mb, "OnDisable"); }
                    mb.StopAllCoroutines();
                }
            }
            if (recursive)
                foreach (Transform t in go.transform.children.ToArray()) Refresh(t.gameObject);
        }

        /// <summary>Makes every scene object's lifecycle current (after a scene build).</summary>
        internal static void RefreshAll()
        {
            foreach (Transform t in RootTransforms.ToArray()) Refresh(t.gameObject);
        }

        /// <summary>What the next frame does first (destroys due, then Starts): a command acts on the scene as drawn.</summary>
        internal static void Settle()
        {
            ProcessDestroys();
            RunStarts();
        }

        private static void RunStarts()
        {
            // Starts are retried for up to 10 passes, so a script enabled by another script's
            // Start gets its own Start in the same call. Unity has no such limit, and here any
            // Start still pending after the tenth pass waits for the next call.
            for (int pass = 0; pass < 10; pass++)
            {
                bool any = false;
                foreach (MonoBehaviour mb in behaviours.ToArray())
                {
                    if (!mb.onEnabled || mb.started || mb.destroyed) continue;
                    mb.started = any = true;
                    if (Send(mb, "Start") is IEnumerator routine) mb.StartCoroutine(routine);
                }
                if (!any) return;
            }
        }

        private static void Broadcast(string name)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (mb.onEnabled && mb.started && !mb.destroyed) Send(mb, name);
        }

        // ---- the frame ----

        internal static void RunFrame()
        {
            if (inFrame) throw new InvalidOperationException("Engine.Frame was called from inside a frame.");
            inFrame = true;
            try
            {
                ProcessDestroys();          // queued between frames: the previous frame's end
                frame++;
                behaviours.RemoveAll(b => b.destroyed);
                RunStarts();
                // FixedUpdate is broadcast exactly once per frame, while Unity runs it zero or
                // more times per frame depending on the time that has passed.
                Broadcast("FixedUpdate");
                RunStarts();
                Engine.HoverTick();
                Broadcast("Update");
                StepCoroutines();
                Engine.context.Pump();
                Broadcast("LateUpdate");
                ProcessDestroys();
                SceneManagement.SceneManager.ApplyPending();
                Input.EndFrame();
            }
            finally { inFrame = false; }
        }

        // ---- coroutines ----

        internal static void StartRoutine(Coroutine c)
        {
            c.owner.coroutines.Add(c);
            running.Add(c);
            StepRoutine(c);
        }

        private static void StepCoroutines()
        {
            running.RemoveAll(c => c.done);
            foreach (Coroutine c in running.ToArray())
                if (!c.done && c.lastStepFrame != frame && Ready(c)) StepRoutine(c);
        }

        private static bool Ready(Coroutine c)
        {
            switch (c.waitingFor)
            {
                case WaitForSeconds _: return Now >= c.resumeAt - 1e-5;
                case Coroutine child: return child.done;
                default: return true;
            }
        }

        internal static void StepRoutine(Coroutine c)
        {
            if (c.done) return;
            if (c.owner.destroyed || !IsLive(c.owner.gameObject)) { c.Stop(); return; }
            c.lastStepFrame = frame;
            bool more;
            try { more = c.routine.MoveNext(); }
            catch (Exception ex) { Debug.LogException(ex); more = false; }
            if (c.done) return;
            if (!more)
            {
                c.Stop();
                foreach (Coroutine w in c.waiters.ToArray())
                    if (!w.done && w.waitingFor == c) StepRoutine(w);
                return;
            }
            object y = c.routine.Current;
            if (y is IEnumerator e) y = c.owner.StartCoroutine(e);
            c.waitingFor = y;
            if (y is WaitForSeconds wait) c.resumeAt = Now + wait.seconds;
            if (y is Coroutine child && !child.done) child.waiters.Add(c);
        }

        // ---- destroy ----

        internal static void QueueDestroy(Object o, float t) => destroyQueue.Add((o, Now + Math.Max(0f, t)));

        private static void ProcessDestroys()
        {
            for (int pass = 0; pass < 10 && destroyQueue.Count > 0; pass++)
            {
                var due = destroyQueue.Where(d => d.at <= Now + 1e-5).ToList();
                if (due.Count == 0) return;
                destroyQueue.RemoveAll(d => d.at <= Now + 1e-5);
                foreach (var d in due)
                    if (d.obj) DestroyNow(d.obj);
            }
        }

        internal static void DestroyNow(Object o)
        {
            switch (o)
            {
                case GameObject go:
                    if (go.destroyed) return;
                    Teardown(go);
                    go.transform.Detach();
                    break;
                case Transform _:
                    Debug.LogError("Can't destroy Transform component. Destroy the GameObject instead.");
                    break;
                case Component c:
                    if (c is MonoBehaviour mb) Teardown(mb);
                    c.destroyed = true;
                    c.gameObject.components.Remove(c);
                    break;
                default:
                    o.destroyed = true;
                    break;
            }
        }

        private static void Teardown(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb) Teardown(mb);
                c.destroyed = true;
            }
            foreach (Transform t in go.transform.children.ToArray()) Teardown(t.gameObject);
            go.destroyed = true;
        }

        private static void Teardown(MonoBehaviour mb)
        {
            if (mb.destroyed) return;
            if (mb.onEnabled) { mb.onEnabled = false; Send(mb, "OnDisable"); }
            mb.StopAllCoroutines();
            if (mb.awoken) Send(mb, "OnDestroy");
            mb.destroyed = true;
        }

        /// <summary>Single-mode scene load: every scene root not kept by DontDestroyOnLoad goes now.</summary>
        internal static void DestroySceneObjects(bool all)
        {
            foreach (Transform t in RootTransforms.ToArray())
                if (all || !t.gameObject.dontDestroyOnLoad) DestroyNow(t.gameObject);
        }

        internal static void ResetAll()
        {
            inFrame = false;
            suspend = 0;
            destroyQueue.Clear();
            DestroySceneObjects(true);
            RootTransforms.Clear();
            behaviours.Clear();
            running.Clear();
            frame = 0;
        }
    }
}
