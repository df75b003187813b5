// Stand-in for the Unity engine's player loop: the frame loop, coroutines, Invoke timers, tickers, deferred destroys and scenes, driven by the player and the tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace UnityEngine
{
    public static class Host
    {
        static readonly List<GameObject> s_objects = new List<GameObject>();   // scene objects, creation order
        static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<MonoBehaviour, string>> s_invokeNames = new List<KeyValuePair<MonoBehaviour, string>>();
        static readonly List<double> s_invokeDue = new List<double>();
        static readonly List<Func<bool>> s_tickers = new List<Func<bool>>();
        static readonly List<KeyValuePair<Object, double>> s_destroys = new List<KeyValuePair<Object, double>>();
        static readonly Dictionary<string, Action> s_scenes = new Dictionary<string, Action>();
        static readonly HashSet<KeyCode> s_keysPending = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> s_keysNow = new HashSet<KeyCode>();
        static readonly Stopwatch s_clock = Stopwatch.StartNew();
        static string s_pendingScene;
        static bool s_inFrame;
        static int s_requests;
        internal static int s_frame;

        /// <summary>
        /// Now is wall-clock time since startup. WaitForSeconds, Invoke and delayed destroys are
        /// all measured against it, whereas Unity measures them in scaled game time, so a time
        /// scale has no effect here.
        /// </summary>
        internal static double Now { get { return s_clock.Elapsed.TotalSeconds; } }

        public static bool Running { get; private set; } = true;
        public static int RequestsInFlight { get { return Thread.VolatileRead(ref s_requests); } }
        static int s_begun;
        public static void BeginRequest() { Interlocked.Increment(ref s_requests); Interlocked.Increment(ref s_begun); }
        public static void EndRequest() { Interlocked.Decrement(ref s_requests); }

        public static IEnumerable<GameObject> Roots
        {
            get
            {
                var l = new List<GameObject>();
                foreach (var go in s_objects) if (!go.m_destroyed && go.transform.m_parent == null) l.Add(go);
                return l;
            }
        }

        public static void RegisterScene(string name, Action build) { s_scenes[name] = build; }

        internal static void LoadScene(string name)
        {
            if (!s_scenes.ContainsKey(name)) { Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings"); return; }
            if (s_inFrame) { s_pendingScene = name; return; }
            DoLoadScene(name);
        }

        static void DoLoadScene(string name)
        {
            foreach (var go in new List<GameObject>(Roots)) if (!go.m_keep) go.DestroyNow();
            s_scenes[name]();
            // The argument is always 0. Unity passes the build index of the loaded level to
            // OnLevelWasLoaded.
            EachBehaviour(mb => Messages.Send(mb, "OnLevelWasLoaded", 0));
        }

        public static void AddTicker(Func<bool> tick) { s_tickers.Add(tick); }

        public static void PressKey(KeyCode key) { s_keysPending.Add(key); }

        public static void Quit()
        {
            EachBehaviour(mb => Messages.Send(mb, "OnApplicationQuit"));
            Running = false;
        }

        public static void Pause(bool paused) { EachBehaviour(mb => Messages.Send(mb, "OnApplicationPause", paused)); }

        static void EachBehaviour(Action<MonoBehaviour> a)
        {
            foreach (var go in s_objects.ToArray()) if (go.LiveActive) go.Each(a);
        }

        public static void Frame()
        {
            s_inFrame = true;
            try
            {
                s_frame++;
                s_keysNow.Clear();
                s_keysNow.UnionWith(s_keysPending);
                s_keysPending.Clear();
                s_objects.RemoveAll(g => g.m_destroyed);

                var live = new List<MonoBehaviour>();
                foreach (var go in s_objects.ToArray())
                    if (go.LiveActive) go.Each(mb => { if (mb.m_enabled) live.Add(mb); });
                foreach (var mb in live) StartIfNeeded(mb);
                foreach (var mb in live)
                {
                    if (!mb.isActiveAndEnabled || mb.m_destroyed) continue;
                    StartIfNeeded(mb);
                    // Each frame calls only Start and Update on behaviours. Unity's player loop
                    // also calls FixedUpdate and LateUpdate, and those are never called here.
                    var m = Messages.Find(mb.GetType(), "Update");
                    if (m != null) Messages.Call(mb, m, null);
                }

                foreach (var c in s_coroutines.ToArray()) if (!c.m_done && Ready(c, false)) Step(c);
                RunInvokes();

                foreach (var tick in s_tickers.ToArray())
                {
                    bool keep;
                    try { keep = tick(); } catch (Exception e) { Debug.LogException(e); keep = false; }
                    if (!keep) s_tickers.Remove(tick);
                }

                // End-of-frame coroutines resume after the tickers and before deferred destroys,
                // with no rendering step. In Unity they resume after the frame has been rendered.
                foreach (var c in s_coroutines.ToArray()) if (!c.m_done && c.m_wait is WaitForEndOfFrame) Step(c);
                s_coroutines.RemoveAll(c => c.m_done);
                double now = Now;
                foreach (var d in s_destroys.ToArray())
                    if (d.Value <= now) { s_destroys.Remove(d); Object.DestroyImmediate(d.Key); }
                if (s_pendingScene != null) { var n = s_pendingScene; s_pendingScene = null; DoLoadScene(n); }
            }
            finally { s_inFrame = false; }
        }

        static void StartIfNeeded(MonoBehaviour mb)
        {
            if (mb.m_started || !mb.m_live || mb.m_destroyed || !mb.isActiveAndEnabled) return;
            mb.m_started = true;
            var m = Messages.Find(mb.GetType(), "Start");
            if (m != null) Messages.Call(mb, m, null);
        }

        public static void RunUntilIdle(int idleFrames = 5, float timeoutSeconds = 60f)
        {
            var sw = Stopwatch.StartNew();
            int idle = 0;
            while (Running && idle < idleFrames && sw.Elapsed.TotalSeconds < timeoutSeconds)
            {
                int begun = s_begun;
                Frame();
                Thread.Sleep(10);
                // A loopback request can start and end within one frame: it still counts as busy.
                idle = RequestsInFlight == 0 && begun == s_begun ? idle + 1 : 0;
            }
        }

        public static void RunFor(float seconds)
        {
            var sw = Stopwatch.StartNew();
            while (Running && sw.Elapsed.TotalSeconds < seconds) { Frame(); Thread.Sleep(10); }
        }

        public static void Reset()
        {
            foreach (var go in s_objects) Kill(go);
            s_objects.Clear();
            Resources.Clear();
            s_coroutines.Clear(); s_invokeNames.Clear(); s_invokeDue.Clear(); s_tickers.Clear(); s_destroys.Clear();
            s_keysPending.Clear(); s_keysNow.Clear();
            s_pendingScene = null;
            Interlocked.Exchange(ref s_requests, 0);
            Running = true;
        }

        internal static void Kill(GameObject go)
        {
            go.m_destroyed = true;
            foreach (var c in go.m_comps) c.m_destroyed = true;
            foreach (var t in go.transform.m_children) Kill(t.gameObject);
        }

        // ---- objects ----
        internal static void Register(GameObject go) { s_objects.Add(go); }
        internal static IEnumerable<GameObject> LiveObjects()
        {
            foreach (var go in s_objects.ToArray()) if (go.InScene) yield return go;
        }
        internal static void DeferDestroy(Object o, float t) { s_destroys.Add(new KeyValuePair<Object, double>(o, Now + t)); }
        internal static void Forget(MonoBehaviour mb) { StopCoroutines(mb); CancelInvoke(mb, null); }

        // ---- coroutines ----
        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { m_owner = owner, m_routine = routine };
            c.m_stack.Push(routine);
            s_coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void Stop(MonoBehaviour owner, Coroutine co, IEnumerator routine)
        {
            foreach (var c in s_coroutines)
                if (c.m_owner == owner && (c == co || (routine != null && c.m_routine == routine))) c.m_done = true;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var c in s_coroutines) if (ReferenceEquals(c.m_owner, owner)) c.m_done = true;
        }

        static bool Ready(Coroutine c, bool endOfFrame)
        {
            var w = c.m_wait;
            if (w is WaitForEndOfFrame) return endOfFrame;
            if (w is Coroutine) return ((Coroutine)w).m_done;
            if (c.m_frame == s_frame) return false;
            if (w is WaitForSeconds) return Now >= c.m_until;
            if (w is CustomYieldInstruction) return !((CustomYieldInstruction)w).keepWaiting;
            if (w is AsyncOperation) return ((AsyncOperation)w).isDone;
            return true;
        }

        static void Step(Coroutine c)
        {
            while (!c.m_done)
            {
                var o = c.m_owner;
                if (o.m_destroyed || (o.gameObject != null && !o.gameObject.activeInHierarchy)) { c.m_done = true; return; }
                var top = c.m_stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); c.m_done = true; return; }
                if (!moved)
                {
                    c.m_stack.Pop();
                    if (c.m_stack.Count == 0) c.m_done = true;
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator && !(y is CustomYieldInstruction)) { c.m_stack.Push((IEnumerator)y); continue; }
                c.m_wait = y;
                c.m_frame = s_frame;
                if (y is WaitForSeconds) c.m_until = Now + ((WaitForSeconds)y).m_Seconds;
                return;
            }
        }

        // ---- Invoke ----
        internal static void AddInvoke(MonoBehaviour mb, string name, float t)
        {
            s_invokeNames.Add(new KeyValuePair<MonoBehaviour, string>(mb, name));
            s_invokeDue.Add(Now + t);
        }

        internal static void CancelInvoke(MonoBehaviour mb, string name)
        {
            for (int i = s_invokeNames.Count - 1; i >= 0; i--)
                if (ReferenceEquals(s_invokeNames[i].Key, mb) && (name == null || s_invokeNames[i].Value == name))
                { s_invokeNames.RemoveAt(i); s_invokeDue.RemoveAt(i); }
        }

        internal static bool IsInvoking(MonoBehaviour mb, string name)
        {
            foreach (var p in s_invokeNames) if (ReferenceEquals(p.Key, mb) && (name == null || p.Value == name)) return true;
            return false;
        }

        static void RunInvokes()
        {
            double now = Now;
            var due = new List<KeyValuePair<MonoBehaviour, string>>();
            for (int i = s_invokeNames.Count - 1; i >= 0; i--)
                if (s_invokeDue[i] <= now) { due.Insert(0, s_invokeNames[i]); s_invokeNames.RemoveAt(i); s_invokeDue.RemoveAt(i); }
            foreach (var p in due)
            {
                if (p.Key.m_destroyed) continue;
                var m = Messages.Find(p.Key.GetType(), p.Value);
                if (m == null) Debug.LogError("Trying to Invoke method: " + p.Key.GetType().Name + "." + p.Value + " couldn't be called.");
                else Messages.Call(p.Key, m, null);
            }
        }
    }
}
