using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Example
{
    /// <summary>Builds one scene the way a scene file would: one GameObject per listed type, then each
    /// null serialized field (public or [SerializeField], not [HideInInspector]) filled by one rule:
    /// a GameObject field gets a new object named after the field; a field of one of the project's
    /// component types gets the scene's one shared instance of that type (made if absent); an engine
    /// component field (Text, Button, Transform ...) a new object of that type named after the field;
    /// an art or sound field a blank placeholder; an unset array or list an empty one; a string "";
    /// a serializable class a new instance, filled the same way.</summary>
    public sealed class SceneBuild
    {
        public readonly SceneDef Def;
        readonly Dictionary<Type, Component> m_Shared = new Dictionary<Type, Component>();

        public SceneBuild(SceneDef def) { Def = def; }

        static bool IsEngineType(Type t) { return t.Assembly == typeof(GameObject).Assembly; }

        /// <summary>The scene's one instance of a project component type, made and filled if absent.</summary>
        public T Get<T>() where T : Component { return (T)Shared(typeof(T), typeof(T).Name); }

        public Component Shared(Type type, string name)
        {
            if (m_Shared.TryGetValue(type, out Component c)) return c;
            c = m_Shared.Values.FirstOrDefault(type.IsInstanceOfType);
            if (c != null) return c;
            GameObject go = NewObject(name);
            c = go.AddComponent(type);
            m_Shared[type] = c;
            Fill(c);
            return c;
        }

        public GameObject NewObject(string name, Transform parent = null)
        {
            var go = new GameObject(name);
            EngineLoop.MarkSceneObject(go);
            if (parent != null) go.transform.SetParent(parent, false);
            return go;
        }

        /// <summary>A new object holding a new component of type T, its fields filled.</summary>
        public T Make<T>(string name, Transform parent = null) where T : Component
        {
            GameObject go = NewObject(name, parent);
            T c = go.AddComponent<T>();
            if (!IsEngineType(typeof(T))) Fill(c);
            return c;
        }

        public static IEnumerable<FieldInfo> SceneFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object) && !IsEngineType(t); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsStatic || f.IsInitOnly || f.IsNotSerialized || f.IsDefined(typeof(HideInInspector), false)) continue;
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
                    yield return f;
                }
        }

        public void Fill(object target, int depth = 0)
        {
            foreach (FieldInfo f in SceneFields(target.GetType()))
            {
                object v = f.GetValue(target);
                if (v is UnityEngine.Object o ? o != null : v != null) continue;
                object made = Value(f.FieldType, f.Name, depth);
                if (made != null) f.SetValue(target, made);
            }
        }

        object Value(Type t, string name, int depth)
        {
            if (t == typeof(string)) return "";
            if (t == typeof(GameObject)) return NewObject(name);
            if (typeof(Component).IsAssignableFrom(t))
            {
                if (t.IsAbstract || t == typeof(Component) || t == typeof(MonoBehaviour) || t == typeof(Behaviour)) return null;
                if (!IsEngineType(t)) return Shared(t, name);
                if (t == typeof(Transform)) return NewObject(name).transform;
                return NewObject(name).AddComponent(t);
            }
            if (typeof(UnityEngine.Object).IsAssignableFrom(t))
            {
                if (t.IsAbstract) return null;
                var asset = (UnityEngine.Object)(t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                    ? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t));
                asset.name = name;
                return asset;
            }
            if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(t);
            if (t.IsClass && t.IsSerializable && !t.IsAbstract && depth < 4 && !typeof(Delegate).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null)
            {
                object inst = Activator.CreateInstance(t);
                Fill(inst, depth + 1);
                return inst;
            }
            return null;
        }
    }
}
