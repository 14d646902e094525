// Stand-in for the Unity engine's player loop: the host steps frames; each frame runs Start,
// Update, Invoke, coroutines, LateUpdate, end-of-frame coroutines, destruction and scene loads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineLoop
    {
        static readonly List<GameObject> s_Objects = new List<GameObject>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
        static readonly List<(Object obj, float time)> s_Destroy = new List<(Object, float)>();
        static readonly Dictionary<(Type, string, int), MethodInfo> s_Methods = new Dictionary<(Type, string, int), MethodInfo>();
        static int s_Suspended;

        /// <summary>Exceptions thrown by the project's code during frames, logged as Unity does.</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();

        /// <summary>Plug-ins driven every frame after Update (tweens).</summary>
        public static readonly List<Action> FrameHooks = new List<Action>();

        /// <summary>Plug-ins cleared by Reset (answers still pending from a previous run).</summary>
        public static readonly List<Action> ResetHooks = new List<Action>();

        class InvokeEntry { public MonoBehaviour Owner; public string Method; public float Due; public float Repeat; }

        internal static void Register(GameObject go) { s_Objects.Add(go); }

        /// <summary>Marks an object the host made for a scene: built-in components the code asks it for are attached on demand.</summary>
        public static void MarkSceneObject(GameObject go) { go.m_SceneObject = true; }
        public static IEnumerable<GameObject> AllGameObjects() { return s_Objects.Where(g => !g.m_Destroyed).ToList(); }

        /// <summary>Defers Awake and OnEnable while a scene or a clone is being built.</summary>
        public static IDisposable Suspend() { s_Suspended++; return new Resume(); }
        sealed class Resume : IDisposable { bool done; public void Dispose() { if (!done) { done = true; s_Suspended--; } } }

        /// <summary>Runs Awake and OnEnable for every object under the given one that is active and not yet awake.</summary>
        public static void Activate(GameObject root)
        {
            if (s_Suspended > 0) return;
            foreach (GameObject g in root.AllInTree().ToList())
                if (g.activeInHierarchy) OnBecameActive(g);
        }

        public static void ActivateAll()
        {
            foreach (GameObject g in AllGameObjects().Where(g => g.transform.parent == null)) Activate(g);
        }

        internal static void OnComponentAdded(Component c)
        {
            if (s_Suspended > 0 || !c.gameObject.activeInHierarchy) return;
            Wake(c);
        }

        static void Wake(Component c)
        {
            if (c.m_Destroyed) return;
            if (!c.m_Awoken)
            {
                c.m_Awoken = true;
                if (c is MonoBehaviour mb) Call(mb, "Awake");
            }
            if (c.m_Enabled && !c.m_Live && !c.m_Destroyed && c.gameObject.activeInHierarchy)
            {
                c.m_Live = true;
                if (c is MonoBehaviour mb) Call(mb, "OnEnable");
            }
        }

        internal static void OnBecameActive(GameObject g)
        {
            if (s_Suspended > 0) return;
            foreach (Component c in g.m_Components.ToList())
                if (g.activeInHierarchy) Wake(c);
        }

        internal static void OnBecameInactive(GameObject g)
        {
            foreach (Component c in g.m_Components.ToList()) Sleep(c);
            StopCoroutinesOf(g);
        }

        static void Sleep(Component c)
        {
            if (!c.m_Live) return;
            c.m_Live = false;
            if (c is MonoBehaviour mb) Call(mb, "OnDisable");
        }

        internal static void OnEnabledChanged(Behaviour b)
        {
            if (s_Suspended > 0) return;
            if (b.m_Enabled) Wake(b); else Sleep(b);
        }

        // --- destruction ---
        internal static void ScheduleDestroy(Object obj, float t) { s_Destroy.Add((obj, Time.time + t)); }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.m_Children.ToList()) DestroyNow(child.gameObject);
                foreach (Component c in go.m_Components.ToList()) DestroyComponent(c);
                go.transform.SetParentRaw(null);
                go.OnDestroyInternal();
                s_Objects.Remove(go);
            }
            else if (obj is Transform tr) DestroyNow(tr.gameObject);
            else if (obj is Component c)
            {
                DestroyComponent(c);
                c.gameObject.m_Components.Remove(c);
            }
            else obj.OnDestroyInternal();
        }

        static void DestroyComponent(Component c)
        {
            if (c.m_Destroyed) return;
            Sleep(c);
            if (c is MonoBehaviour mb)
            {
                if (c.m_Awoken) Call(mb, "OnDestroy");
                StopCoroutines(mb, x => true);
                CancelInvoke(mb, null);
            }
            c.OnDestroyInternal();
        }

        // --- messages ---
        static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            var key = (type, name, argCount);
            if (s_Methods.TryGetValue(key, out MethodInfo m)) return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                     .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == argCount);
            if (m == null && argCount == 1) m = FindMethod(type, name, 0);
            return s_Methods[key] = m;
        }

        /// <summary>Whether the object's class has a method of that name, as Unity looks one up for a message.</summary>
        public static bool HasMethod(object target, string name)
        {
            return target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Any(m => m.Name == name);
        }

        /// <summary>Calls a method by name the way Unity sends a message; returns what it returns.</summary>
        public static object CallMessage(MonoBehaviour target, string name, object arg)
        {
            MethodInfo m = FindMethod(target.GetType(), name, arg == null ? 0 : 1);
            if (m == null) return null;
            object[] args = m.GetParameters().Length == 0 ? null : new[] { arg };
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { LogException(e.InnerException); return null; }
        }

        static void Call(MonoBehaviour target, string name)
        {
            object r = CallMessage(target, name, null);
            // Any message called this way that returns an IEnumerator is run as a coroutine, Awake
            // and OnEnable included, whereas Unity does not run Awake or OnEnable as coroutines.
            if (r is IEnumerator e && !target.m_Destroyed) StartCoroutine(target, e);
        }

        internal static void LogException(Exception e)
        {
            Exceptions.Add(e);
            Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
        }

        /// <summary>Sends a message to every live script of the scene, as the engine does (OnApplicationQuit, OnApplicationPause ...).</summary>
        public static void Broadcast(string name, object arg = null)
        {
            foreach (GameObject g in AllGameObjects())
                if (g.activeInHierarchy)
                    foreach (MonoBehaviour mb in g.m_Components.OfType<MonoBehaviour>().ToList())
                        if (mb.m_Enabled && !mb.m_Destroyed) CallMessage(mb, name, arg);
        }

        // --- coroutines ---
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName = null)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { m_Owner = owner, m_Root = routine, m_MethodName = methodName };
            co.m_Stack.Push(routine);
            s_Coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> match)
        {
            foreach (Coroutine c in s_Coroutines.Where(c => c.m_Owner == (object)owner && match(c)).ToList()) Finish(c);
        }

        static void StopCoroutinesOf(GameObject g)
        {
            foreach (Coroutine c in s_Coroutines.Where(c => c.m_Owner.m_GameObject == g).ToList()) Finish(c);
        }

        static void Finish(Coroutine c) { c.m_Done = true; s_Coroutines.Remove(c); }

        static void Advance(Coroutine co)
        {
            while (!co.m_Done)
            {
                IEnumerator top = co.m_Stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { LogException(e); Finish(co); return; }
                if (co.m_Done) return;
                if (!more)
                {
                    co.m_Stack.Pop();
                    if (co.m_Stack.Count == 0) { Finish(co); return; }
                    continue;
                }
                object cur = top.Current;
                if (cur is IEnumerator nested) { co.m_Stack.Push(nested); continue; }
                co.m_Wait = cur;
                co.m_YieldFrame = Time.frameCount;
                co.m_WaitStart = cur is WaitForSecondsRealtime ? Time.unscaledTime : Time.time;
                return;
            }
        }

        static bool Ready(Coroutine co, bool endOfFrame)
        {
            object w = co.m_Wait;
            if (w is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            switch (w)
            {
                case WaitForSeconds s: return Time.time >= co.m_WaitStart + s.m_Seconds;
                case WaitForSecondsRealtime r: return Time.unscaledTime >= co.m_WaitStart + r.waitTime;
                case CustomYieldInstruction c: return !c.keepWaiting;
                case AsyncOperation a: return a.isDone;
                case Coroutine c: return c.m_Done;
                // WaitForFixedUpdate has no case of its own, so it lands here and resumes on the
                // next frame, where Unity resumes it after the next FixedUpdate.
                default: return Time.frameCount > co.m_YieldFrame;
            }
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in s_Coroutines.ToList())
            {
                if (co.m_Done || co.m_Owner.m_Destroyed) { if (!co.m_Done) Finish(co); continue; }
                bool ready;
                try { ready = Ready(co, endOfFrame); }
                catch (Exception e) { LogException(e); Finish(co); continue; }
                if (ready) Advance(co);
            }
        }

        // --- Invoke ---
        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
        {
            s_Invokes.Add(new InvokeEntry { Owner = owner, Method = method, Due = Time.time + time, Repeat = repeat });
        }
        internal static void CancelInvoke(MonoBehaviour owner, string method) { s_Invokes.RemoveAll(i => i.Owner == (object)owner && (method == null || i.Method == method)); }
        internal static bool IsInvoking(MonoBehaviour owner, string method) { return s_Invokes.Any(i => i.Owner == (object)owner && (method == null || i.Method == method)); }

        static void RunInvokes()
        {
            foreach (InvokeEntry i in s_Invokes.ToList())
            {
                if (!s_Invokes.Contains(i) || Time.time < i.Due) continue;
                if (i.Owner.m_Destroyed) { s_Invokes.Remove(i); continue; }
                if (i.Repeat > 0) i.Due += i.Repeat; else s_Invokes.Remove(i);
                Call(i.Owner, i.Method);
            }
        }

        // --- the frame ---
        static IEnumerable<MonoBehaviour> LiveScripts()
        {
            return s_Objects.ToList().Where(g => !g.m_Destroyed && g.activeInHierarchy)
                .SelectMany(g => g.m_Components.OfType<MonoBehaviour>().ToList());
        }

        /// <summary>Runs one frame of <paramref name="deltaTime"/> seconds of real time; cameras' scripts get OnPreRender before the frame ends.</summary>
        public static void Step(float deltaTime)
        {
            // Unlike Unity's player loop, a step never calls FixedUpdate or OnGUI and simulates no
            // physics, so collision and trigger messages are never sent from here.
            Time.Advance(deltaTime);
            foreach (MonoBehaviour mb in LiveScripts())
                if (mb.m_Live && !mb.m_Started && !mb.m_Destroyed) { mb.m_Started = true; Call(mb, "Start"); }
            foreach (MonoBehaviour mb in LiveScripts())
                if (mb.m_Live && mb.m_Started && !mb.m_Destroyed) CallMessage(mb, "Update", null);
            foreach (Action hook in FrameHooks.ToList()) hook();
            RunInvokes();
            RunCoroutines(false);
            foreach (MonoBehaviour mb in LiveScripts())
                if (mb.m_Live && mb.m_Started && !mb.m_Destroyed) CallMessage(mb, "LateUpdate", null);
            foreach (GameObject g in s_Objects.ToList())
                if (!g.m_Destroyed && g.activeInHierarchy && g.m_Components.OfType<Camera>().Any(c => c.enabled))
                    foreach (MonoBehaviour mb in g.m_Components.OfType<MonoBehaviour>().ToList())
                        if (mb.m_Live && mb.m_Started && !mb.m_Destroyed) CallMessage(mb, "OnPreRender", null);
            RunCoroutines(true);
            EndOfFrame();
        }

        static void EndOfFrame()
        {
            foreach (var d in s_Destroy.ToList())
            {
                if (d.time > Time.time) continue;
                s_Destroy.Remove(d);
                DestroyNow(d.obj);
            }
            SceneManagement.SceneManager.LoadPending();
        }

        /// <summary>Destroys every object but those kept by DontDestroyOnLoad, as a scene load does.</summary>
        internal static void UnloadScene()
        {
            foreach (GameObject g in AllGameObjects().Where(g => g.transform.parent == null && !g.m_DontDestroyOnLoad).ToList()) DestroyNow(g);
            s_Destroy.RemoveAll(d => d.obj == null);
        }

        /// <summary>Destroys everything, kept objects too, and clears the loop: a fresh start for a test.</summary>
        public static void Reset()
        {
            foreach (GameObject g in AllGameObjects().Where(g => g.transform.parent == null).ToList()) DestroyNow(g);
            s_Objects.Clear(); s_Coroutines.Clear(); s_Invokes.Clear(); s_Destroy.Clear(); Exceptions.Clear();
            s_Suspended = 0;
            Application.HasQuit = false;
            Application.targetFrameRate = -1;
            foreach (Action hook in ResetHooks.ToList()) hook();
            Time.Reset();
            SceneManagement.SceneManager.Reset();
        }
    }
}
