// Stand-in for Unity's player loop: messages by name, coroutines, Invoke timers, end-of-frame Destroy; StandIn is the host's and tests' handle on it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object wait;
        internal bool done;
    }

    public static class StandIn
    {
        internal static readonly Thread mainThread = Thread.CurrentThread;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> routines = new List<Coroutine>();
        static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly List<(Object obj, float at)> doomed = new List<(Object, float)>();
        static readonly Dictionary<(Type, string), MethodInfo[]> methods = new Dictionary<(Type, string), MethodInfo[]>();
        static double lastFrame = -1;

        class Invocation { public MonoBehaviour mb; public string name; public float at, rate; public bool over; }

        public static bool QuitRequested { get; internal set; }
        public static IEnumerable<GameObject> RootObjects => objects.Where(g => !g.destroyed && g.transform.parent == null).ToList();
        public static void SetKey(KeyCode key, bool down) => Input.Queue(key, down);
        public static void SetMouse(float x, float y) => Input.SetMouse(x, y);
        public static void SetMouseButton(int button, bool down) => Input.Queue((KeyCode)((int)KeyCode.Mouse0 + button), down);

        // One frame: time, input edges, Start, Update, Invoke timers, coroutines, LateUpdate, then the due Destroys.
        public static void Frame()
        {
            double now = Time.clock.Elapsed.TotalSeconds;
            float dt = lastFrame < 0 ? 0.02f : Math.Min((float)(now - lastFrame), 1f / 3);
            lastFrame = now;
            Time.Advance(dt);
            Input.BeginFrame();
            Debug.Flush();
            // Start is called here even when enabled is false, unlike Unity, which waits to call
            // Start until the script is enabled.
            foreach (var mb in Live()) if (!mb.started) { mb.started = true; Call(mb, "Start"); }
            foreach (var mb in Live()) if (mb.started && mb.enabled) Call(mb, "Update");
            foreach (var inv in invokes.ToArray())
            {
                if (inv.over || inv.mb.destroyed) { inv.over = true; continue; }
                if (Time.time < inv.at) continue;
                if (inv.rate > 0) inv.at += inv.rate; else inv.over = true;
                if (!Call(inv.mb, inv.name)) Debug.LogError($"Trying to Invoke method: {inv.mb.GetType().Name}.{inv.name} couldn't be called.");
            }
            invokes.RemoveAll(i => i.over);
            foreach (var co in routines.ToArray())
            {
                if (co.done) continue;
                if (co.owner.destroyed) co.done = true;
                else if (Ready(co.wait)) Step(co);
            }
            routines.RemoveAll(c => c.done);
            foreach (var mb in Live()) if (mb.started && mb.enabled) Call(mb, "LateUpdate");
            var due = doomed.Where(d => d.at <= Time.time).ToList();
            doomed.RemoveAll(d => d.at <= Time.time);
            foreach (var d in due) DestroyNow(d.obj);
        }

        // Frames paced at Application.targetFrameRate (30 if unset) for that much real time, or until Quit.
        public static void RunFor(float seconds)
        {
            var sw = Stopwatch.StartNew();
            double next = 0;
            do
            {
                Frame();
                next += 1.0 / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 30);
                double wait = Math.Min(next, seconds) - sw.Elapsed.TotalSeconds;
                if (wait > 0) Thread.Sleep(TimeSpan.FromSeconds(wait));
            } while (sw.Elapsed.TotalSeconds < seconds && !QuitRequested);
        }

        static IEnumerable<MonoBehaviour> Live() =>
            behaviours.ToArray().Where(mb => !mb.destroyed && mb.awoken && mb.go.activeInHierarchy);

        internal static void Register(GameObject g) => objects.Add(g);

        // Calls a message by name on a behaviour; false if it has no such method. Exceptions are logged.
        internal static bool Call(MonoBehaviour mb, string name, object arg = null, bool withArg = false)
        {
            var key = (mb.GetType(), name);
            if (!methods.TryGetValue(key, out var found))
            {
                var list = new List<MethodInfo>();
                for (var t = mb.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
                    list.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition));
                methods[key] = found = list.ToArray();
            }
            if (found.Length == 0) return false;
            var method = found.FirstOrDefault(m => m.GetParameters().Length == (withArg ? 1 : 0)) ?? found[0];
            var ps = method.GetParameters();
            object[] args = null;
            if (ps.Length == 1)
            {
                var pt = ps[0].ParameterType;
                args = new[] { arg ?? (pt.IsValueType ? Activator.CreateInstance(pt) : null) };
            }
            try
            {
                if (method.Invoke(mb, args) is IEnumerator routine) StartCoroutine(mb, routine);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            catch (ArgumentException e) { Debug.LogException(e); }
            return true;
        }

        internal static void Wake(MonoBehaviour mb)
        {
            mb.awoken = true;
            Call(mb, "Awake");
            // Unity calls OnEnable only when the behaviour is enabled; this stub calls it whatever
            // enabled holds.
            if (!mb.destroyed && mb.go.activeInHierarchy) Call(mb, "OnEnable");
        }

        // A subtree became active (Awake on first activation, else OnEnable) or inactive (OnDisable, coroutines stop).
        internal static void ActiveChanged(GameObject root, bool active)
        {
            void Visit(GameObject g, bool isRoot)
            {
                if (!isRoot && !g.self) return;
                foreach (var mb in g.comps.OfType<MonoBehaviour>().ToList())
                {
                    if (mb.destroyed) continue;
                    if (active && !mb.awoken) Wake(mb);
                    else if (mb.awoken) Call(mb, active ? "OnEnable" : "OnDisable");
                    if (!active) StopCoroutines(mb);
                }
                foreach (var child in g.transform.children.ToList()) Visit(child.go, false);
            }
            Visit(root, true);
        }

        internal static void ScheduleDestroy(Object obj, float t) => doomed.Add((obj, Time.time + t));

        static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            switch (obj)
            {
                case GameObject g:
                    if (g.activeInHierarchy) ActiveChanged(g, false);
                    Kill(g);
                    g.transform.Unlink();
                    break;
                case Transform _:
                    Debug.LogError("Can't destroy Transform component of '" + obj.name + "'.");
                    break;
                case Component c:
                    if (c is MonoBehaviour mb)
                    {
                        if (mb.awoken && mb.go.activeInHierarchy) Call(mb, "OnDisable");
                        if (mb.awoken) Call(mb, "OnDestroy");
                        StopCoroutines(mb);
                        behaviours.Remove(mb);
                    }
                    c.go.comps.Remove(c);
                    c.destroyed = true;
                    break;
                default:
                    obj.destroyed = true;
                    break;
            }
        }

        static void Kill(GameObject g)
        {
            foreach (var c in g.comps.ToList())
            {
                if (c is MonoBehaviour mb)
                {
                    if (mb.awoken) Call(mb, "OnDestroy");
                    StopCoroutines(mb);
                    behaviours.Remove(mb);
                }
                c.destroyed = true;
            }
            objects.Remove(g);
            g.destroyed = true;
            foreach (var child in g.transform.children.ToList()) Kill(child.go);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
        {
            if (routine == null) { Debug.LogError("Coroutine is null"); return null; }
            if (!mb.go.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{mb.name}' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = mb, routine = routine };
            routines.Add(co);
            Step(co);
            return co;
        }

        // A yielded Coroutine or WWW waits until it is done; anything else (null, an AsyncOperation, done at once) one frame.
        static bool Ready(object wait)
        {
            switch (wait)
            {
                case Coroutine c: return c.done;
                case WWW w: return w.isDone;
                default: return true;
            }
        }

        // Runs a coroutine to its next yield.
        static void Step(Coroutine co)
        {
            bool more;
            try { more = co.routine.MoveNext(); }
            catch (Exception e) { co.done = true; Debug.LogException(e); return; }
            if (!more) co.done = true;
            else co.wait = co.routine.Current;
        }

        internal static void StopCoroutines(MonoBehaviour mb)
        {
            foreach (var co in routines) if (ReferenceEquals(co.owner, mb)) co.done = true;
        }

        internal static void AddInvoke(MonoBehaviour mb, string name, float time, float rate) =>
            invokes.Add(new Invocation { mb = mb, name = name, at = Time.time + time, rate = rate });

        internal static void CancelInvoke(MonoBehaviour mb, string name)
        {
            foreach (var inv in invokes) if (ReferenceEquals(inv.mb, mb) && (name == null || inv.name == name)) inv.over = true;
        }

        internal static void Quit() => QuitRequested = true;

        // The phone keeps the app in the background that long: no frame runs and the real-time clock moves on at once.
        public static void Suspend(float seconds) => Time.suspended += seconds;
    }
}
