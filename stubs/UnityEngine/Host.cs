// Stand-in for Unity's player loop: the host program and tests drive frames, input and app events through Host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
namespace UnityEngine
{
    public static class Host
    {
        /// <summary>
        /// Each frame adds exactly this to unscaled time (and this times Time.timeScale to scaled
        /// time), where Unity's frame time varies from frame to frame.
        /// </summary>
        public const float FrameTime = 1f / 30f;
        internal static readonly List<GameObject> roots = new List<GameObject>();
        static readonly List<Behaviour> behaviours = new List<Behaviour>();
        static readonly List<Component> ticking = new List<Component>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly List<KeyValuePair<Object, float>> pendingDestroy = new List<KeyValuePair<Object, float>>();
        static readonly List<Action> endOfFrame = new List<Action>();
        /// <summary>Exceptions thrown by game code that the loop caught and printed, as Unity does.</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();
        /// <summary>Set by Application.Quit; the host program ends its run when it sees it.</summary>
        public static bool quitRequested;
        internal static int frameCount;
        internal static double time, unscaledTime; // double, so long runs keep their precision

        internal class Invocation { public MonoBehaviour owner; public string method; public float at; }

        /// <summary>The scene's root objects, in order (assets and prefabs are not in the scene).</summary>
        public static GameObject[] Roots { get { roots.RemoveAll(g => g.destroyed); return roots.ToArray(); } }
        /// <summary>Whether DontDestroyOnLoad kept this root.</summary>
        public static bool IsKept(GameObject root) { return root.kept; }
        /// <summary>A new object outside the scene (a prefab or asset): no Awake, Update or Find until instantiated.</summary>
        public static GameObject NewAsset(string name) { return new GameObject(name, true); }
        /// <summary>Runs once after the current (or next) frame's end, after destroys: e.g. a scene switch.</summary>
        public static void AtEndOfFrame(Action a) { endOfFrame.Add(a); }

        public static void Reset()
        {
            foreach (GameObject g in Roots) { try { DestroyNow(g); } catch (Exception e) { Report(e); } }
            roots.Clear(); behaviours.Clear(); ticking.Clear(); coroutines.Clear(); invokes.Clear(); pendingDestroy.Clear(); endOfFrame.Clear();
            Exceptions.Clear(); quitRequested = paused = false; frameCount = 0; time = unscaledTime = 0; Time.timeScale = 1f;
            Input.Reset(); Random.InitState(0);
        }

        /// <summary>Whether the app is in the background: the player loop stands still until it resumes.</summary>
        public static bool paused;

        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames && !paused; i++) Frame();
        }

        static void Frame()
        {
            frameCount++;
            unscaledTime += FrameTime;
            time += FrameTime * Time.timeScale;
            Input.NextFrame();
            int n = behaviours.Count;
            for (int i = 0; i < n; i++)
                if (behaviours[i] is MonoBehaviour m && !m.started && m.isActiveAndEnabled && !m.destroyed)
                {
                    m.started = true;
                    if (FindMethod(m.GetType(), "Start", false) is MethodInfo sm && sm.ReturnType == typeof(IEnumerator)) { var e = (IEnumerator)Invoke(m, sm, null, false); if (e != null) StartCoroutine(m, e, null); }
                    else Call(m, "Start", null, false);
                }
            // FixedUpdate runs exactly once per frame here, while Unity runs it zero or more times
            // per frame to keep its fixed timestep.
            Phase("FixedUpdate", n);
            RunCoroutines(c => c.wait is WaitForFixedUpdate);
            Phase("Update", n);
            RunInvokes();
            RunCoroutines(c => c.frame < frameCount && (c.wait is WaitForSeconds ? (float)time >= c.resumeAt : c.wait is Coroutine w ? w.done
                : c.wait is CustomYieldInstruction y ? !y.keepWaiting : !(c.wait is WaitForEndOfFrame || c.wait is WaitForFixedUpdate)));
            foreach (Component c in ticking.ToArray()) if (!c.destroyed && c.go.live) c.Tick(Time.deltaTime);
            Phase("LateUpdate", n);
            // Nothing is rendered, so end-of-frame waits resume right after LateUpdate rather than
            // after the frame is drawn.
            RunCoroutines(c => c.wait is WaitForEndOfFrame);
            EndOfFrame();
        }

        static void Phase(string message, int n)
        {
            for (int i = 0; i < n && i < behaviours.Count; i++)
                if (behaviours[i] is MonoBehaviour m && m.started && m.isActiveAndEnabled && !m.destroyed) Call(m, message, null, false);
        }

        static void EndOfFrame()
        {
            var due = pendingDestroy.FindAll(p => p.Value <= (float)time);
            pendingDestroy.RemoveAll(p => p.Value <= (float)time);
            foreach (var p in due) DestroyNow(p.Key);
            behaviours.RemoveAll(b => b.destroyed); ticking.RemoveAll(c => c.destroyed);
            coroutines.RemoveAll(c => c.done); roots.RemoveAll(g => g.destroyed);
            var acts = endOfFrame.ToArray(); endOfFrame.Clear();
            foreach (Action a in acts) { try { a(); } catch (Exception e) { Report(e); } }
        }

        // ---- messages ----
        static readonly Dictionary<(Type, string, bool), MethodInfo> methods = new Dictionary<(Type, string, bool), MethodInfo>();
        internal static MethodInfo FindMethod(Type type, string name, bool withArg)
        {
            if (methods.TryGetValue((type, name, withArg), out MethodInfo m)) return m;
            for (Type t = type; t != null && m == null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                MethodInfo zero = null;
                foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (mi.Name != name || mi.IsGenericMethodDefinition) continue;
                    int n = mi.GetParameters().Length;
                    if (n == 1 && withArg) { m = mi; break; }
                    if (n == 0) zero = mi;
                    if (n == 1 && zero == null && m == null) m = mi;
                }
                if (m == null || (!withArg && zero != null)) m = zero ?? m;
            }
            return methods[(type, name, withArg)] = m;
        }
        // Calls the named method if the component has it (with the value when it takes one); true if found.
        internal static bool Call(Component c, string name, object value, bool withArg)
        {
            MethodInfo m = FindMethod(c.GetType(), name, withArg);
            if (m == null) return false;
            Invoke(c, m, value, withArg);
            return true;
        }
        static object Invoke(object target, MethodInfo m, object value, bool withArg)
        {
            ParameterInfo[] ps = m.GetParameters();
            object[] args = ps.Length == 0 ? null : new[] { value ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { Report(e.InnerException ?? e); }
            catch (ArgumentException e) { Report(e); }
            return null;
        }
        internal static void Report(Exception e) { Exceptions.Add(e); Console.WriteLine("Exception: " + e); }

        /// <summary>Sends a message to every script of every active object (OnApplicationPause, OnApplicationQuit, OnLevelWasLoaded...).</summary>
        public static void SendToAll(string message, object value = null)
        {
            foreach (Behaviour b in behaviours.ToArray()) if (b is MonoBehaviour && !b.destroyed && b.go.live) Call(b, message, value, value != null);
        }

        // ---- lifecycle ----
        internal static void Wake(Component c)
        {
            if (c.destroyed || !c.go.live) return;
            if (c is Behaviour b)
            {
                if (!b.awoken)
                {
                    b.awoken = true; behaviours.Add(b);
                    if (b.Ticks) ticking.Add(b);
                    if (b is MonoBehaviour) Call(b, "Awake", null, false);
                }
                SyncEnabled(b);
            }
            else if (c.Ticks && !ticking.Contains(c)) ticking.Add(c);
        }
        internal static void SyncEnabled(Behaviour b)
        {
            if (!b.awoken || b.destroyed) return;
            bool on = b.enabled && b.go.live;
            if (on == b.enableSent) return;
            b.enableSent = on;
            if (b is MonoBehaviour) Call(b, on ? "OnEnable" : "OnDisable", null, false);
        }
        // Brings an object and its children up to date after SetActive, a new parent or entering the scene.
        internal static void Sync(GameObject g)
        {
            if (g.destroyed) return;
            Transform p = g.transform.parent;
            bool now = g.activeSelf0 && (p == null ? !g.asset : p.gameObject.live);
            if (now == g.live) return;
            g.live = now;
            foreach (Component c in g.components.ToArray())
            {
                if (now) Wake(c);
                else if (c is Behaviour b) SyncEnabled(b);
            }
            if (!now) StopWhere(c => c.owner.go == g);
            foreach (Transform ch in g.transform.children.ToArray()) Sync(ch.gameObject);
        }

        internal static void Destroy(Object o, float t)
        {
            if (ReferenceEquals(o, null) || o.destroyed) return;
            pendingDestroy.Add(new KeyValuePair<Object, float>(o, (float)time + t));
        }
        internal static void DestroyNow(Object o)
        {
            if (ReferenceEquals(o, null) || o.destroyed) return;
            if (o is GameObject g)
            {
                // As Unity: the object's scripts are disabled while its children still stand.
                foreach (Component c in g.components.ToArray()) if (c is Behaviour b && b.awoken && !c.destroyed) SyncOff(b);
                foreach (Transform ch in g.transform.children.ToArray()) DestroyNow(ch.gameObject);
                foreach (Component c in g.components.ToArray()) Kill(c);
                Transform p = g.transform.parent;
                if (p != null) p.children.Remove(g.transform); else roots.Remove(g);
                g.live = false;
                g.destroyed = true;
            }
            else if (o is Transform) Debug.LogError("Destroying the transform component is not allowed.");
            else if (o is Component c) { Kill(c); c.go.components.Remove(c); }
            else o.destroyed = true;
        }
        static void SyncOff(Behaviour b) { if (b.enableSent) { b.enableSent = false; if (b is MonoBehaviour) Call(b, "OnDisable", null, false); } }
        static void Kill(Component c)
        {
            if (c.destroyed) return;
            if (c is Behaviour b && b.awoken)
            {
                SyncOff(b);
                if (b is MonoBehaviour) Call(b, "OnDestroy", null, false);
            }
            c.destroyed = true;
            StopWhere(r => r.owner == (object)c);
            invokes.RemoveAll(i => i.owner == (object)c);
        }

        // ---- coroutines and Invoke ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string method)
        {
            if (routine == null) return null;
            if (!owner.go.live) { Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!"); return null; }
            var c = new Coroutine { owner = owner, method = method };
            c.stack.Push(routine);
            coroutines.Add(c);
            Advance(c);
            return c;
        }
        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> which)
        {
            StopWhere(c => c.owner == (object)owner && which(c));
        }
        static void StopWhere(Predicate<Coroutine> which) { foreach (Coroutine c in coroutines.FindAll(which)) { c.done = true; coroutines.Remove(c); } }
        // Runs the coroutine to its next wait (nested enumerators run inside it); done when its outer enumerator ends.
        static void Advance(Coroutine c)
        {
            while (c.stack.Count > 0 && !c.done)
            {
                IEnumerator e = c.stack.Peek();
                bool more;
                try { more = e.MoveNext(); }
                catch (Exception ex) { Report(ex); break; }
                if (c.done) return;
                if (!more) { c.stack.Pop(); continue; }
                object y = e.Current;
                if (y is IEnumerator inner && !(y is CustomYieldInstruction)) { c.stack.Push(inner); continue; }
                c.wait = y; c.frame = frameCount;
                if (y is WaitForSeconds w) c.resumeAt = (float)time + w.seconds;
                return;
            }
            c.done = true;
            coroutines.Remove(c);
        }
        static void RunCoroutines(Predicate<Coroutine> ready)
        {
            foreach (Coroutine c in coroutines.ToArray())
                if (!c.done && !c.owner.destroyed && c.owner.go.live && ready(c)) Advance(c);
        }
        static void RunInvokes()
        {
            foreach (Invocation i in invokes.ToArray())
            {
                if (i.at > (float)time || i.owner.destroyed || !invokes.Contains(i)) continue; // an inactive object's Invoke still runs, as in Unity
                invokes.Remove(i);
                if (!Call(i.owner, i.method, null, false)) Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.method + " couldn't be called.");
            }
        }

        // ---- lookup ----
        internal static IEnumerable<GameObject> AllLive()
        {
            var stack = new Stack<GameObject>();
            for (int i = roots.Count - 1; i >= 0; i--) stack.Push(roots[i]);
            while (stack.Count > 0)
            {
                GameObject g = stack.Pop();
                if (!g.live || g.destroyed) continue;
                yield return g;
                var ch = g.transform.children;
                for (int i = ch.Count - 1; i >= 0; i--) stack.Push(ch[i].gameObject);
            }
        }
        // GameObject.Find: a name anywhere among active objects, or a path "a/b" (a leading "/" means from a root).
        internal static GameObject FindActive(string path)
        {
            bool fromRoot = path.StartsWith("/");
            string[] parts = path.TrimStart('/').Split('/');
            foreach (GameObject g in AllLive())
            {
                if (g.name != parts[0] || (fromRoot && g.transform.parent != null)) continue;
                Transform t = parts.Length == 1 ? g.transform : g.transform.Find(string.Join("/", parts, 1, parts.Length - 1));
                if (t != null && t.gameObject.live) return t.gameObject;
            }
            return null;
        }

        // ---- input and app events, as a player gives them ----
        /// <summary>Holds or releases the mouse button at a screen position (takes effect at the next frame).</summary>
        public static void Mouse(Vector2 position, bool down, int button = 0) { Input.mouse = position; Input.buttons[button] = down; }
        public static void Key(KeyCode key, bool down) { if (down) Input.keys.Add(key); else Input.keys.Remove(key); }
        /// <summary>Down for one frame, then up for one frame (Escape is the phone's back key).</summary>
        public static void PressKey(KeyCode key) { Key(key, true); Step(1); Key(key, false); Step(1); }
        public static void Pause(bool pause) { paused = pause; SendToAll("OnApplicationPause", pause); }
        /// <summary>
        /// Only sends OnApplicationQuit and raises quitRequested; frames still run whenever Step is
        /// called, whereas Unity's player stops.
        /// </summary>
        public static void Quit() { SendToAll("OnApplicationQuit"); quitRequested = true; }
    }
}
