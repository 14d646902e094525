// Stand-in for the Unity engine's events (UnityEngine.Events): working listener lists, and the
// calls wired in the editor, which a copy made by Instantiate points at its own objects.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized] internal List<Delegate> m_Listeners = new List<Delegate>();
        public void RemoveAllListeners() { m_Listeners.Clear(); }
        public int GetPersistentEventCount() { return 0; }
        public int ListenerCount => m_Listeners.Count;
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        /// <summary>The calls wired in the editor (a target and its method's name), which
        /// Instantiate points at the copy's own objects, as it does any serialized reference.</summary>
        [SerializeField] List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        public void AddListener(UnityAction call) { m_Listeners.Add(call); }
        public void RemoveListener(UnityAction call) { m_Listeners.Remove(call); }
        /// <summary>Wires a call the way a scene's author does in the editor (used by the host's scenes).</summary>
        public void AddPersistentListener(Object target, string method) { m_PersistentCalls.Add(new PersistentCall { Target = target, Method = method }); }

        public void Invoke()
        {
            foreach (UnityAction a in m_Listeners.ToArray()) a();
            foreach (PersistentCall c in m_PersistentCalls.ToArray())
                c.Target.GetType().GetMethod(c.Method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null).Invoke(c.Target, null);
        }
    }

    [Serializable]
    class PersistentCall
    {
        public Object Target;
        public string Method;
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { m_Listeners.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { m_Listeners.Remove(call); }
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in m_Listeners.ToArray()) a(arg0); }
    }
}
