// Stand-in for the Unity engine (UnityEngine.dll): Object.Instantiate. Copies a hierarchy and the
// serialized fields of its components; references into the copied hierarchy, and UnityEvent
// listeners whose target is in it, are remapped to the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    internal class Cloner
    {
        private readonly Dictionary<Object, Object> map = new Dictionary<Object, Object>();
        private readonly List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();

        public static GameObject Clone(GameObject original)
        {
            Cloner c = new Cloner();
            GameObject copy = c.CopyTree(original, null);
            copy.name = original.name + "(Clone)";
            copy.transform.localPosition = original.transform.position;
            copy.transform.localRotation = original.transform.rotation;
            foreach (KeyValuePair<Component, Component> p in c.pairs)
            {
                c.CopyFields(p.Key, p.Value);
            }
            foreach (KeyValuePair<Component, Component> p in c.pairs)
            {
                Player.ComponentAdded(p.Value);
            }
            return copy;
        }

        private GameObject CopyTree(GameObject src, Transform parent)
        {
            GameObject g = src.transform is RectTransform ? new GameObject(src.name, typeof(RectTransform)) : new GameObject(src.name);
            g.layer = src.layer;
            g.tag = src.tag;
            g.activeSelfFlag = src.activeSelfFlag;
            map[src] = g;
            map[src.transform] = g.transform;
            Transform t = g.transform;
            if (parent != null)
            {
                t.m_Parent = parent;
                parent.children.Add(t);
            }
            t.localPosition = src.transform.localPosition;
            t.localRotation = src.transform.localRotation;
            t.localScale = src.transform.localScale;
            if (src.transform is RectTransform)
            {
                ((RectTransform)t).sizeDelta = ((RectTransform)src.transform).sizeDelta;
            }
            foreach (Component sc in src.components)
            {
                if (sc is Transform || sc.destroyed)
                {
                    continue;
                }
                Component cc = (Component)Activator.CreateInstance(sc.GetType(), true);
                g.AddClonedComponent(cc);
                map[sc] = cc;
                pairs.Add(new KeyValuePair<Component, Component>(sc, cc));
            }
            foreach (Transform child in src.transform)
            {
                CopyTree(child.gameObject, t);
            }
            return g;
        }

        private static readonly Assembly Engine = typeof(Object).Assembly;

        private static bool Serialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsNotSerialized || f.IsInitOnly || typeof(Delegate).IsAssignableFrom(f.FieldType))
            {
                return false;
            }
            if (f.DeclaringType.Assembly == Engine)
            {
                return true;
            }
            return f.IsPublic || f.IsDefined(typeof(SerializeField), false);
        }

        private void CopyFields(object src, object dst)
        {
            for (Type t = src.GetType(); t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (Serialized(f))
                    {
                        f.SetValue(dst, CopyValue(f.GetValue(src), 0));
                    }
                }
            }
        }

        private object CopyValue(object v, int depth)
        {
            if (v == null || v is string || v.GetType().IsValueType)
            {
                return v;
            }
            Object o = v as Object;
            if (!ReferenceEquals(o, null))
            {
                Object mapped;
                return map.TryGetValue(o, out mapped) ? mapped : o;
            }
            if (v is UnityEventBase)
            {
                return ((UnityEventBase)v).CloneWith(Remap);
            }
            if (depth > 7)
            {
                return null;
            }
            if (v is Array)
            {
                Array a = (Array)v;
                Array r = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                {
                    r.SetValue(CopyValue(a.GetValue(i), depth + 1), i);
                }
                return r;
            }
            if (v is IList && v.GetType().IsGenericType)
            {
                IList r = (IList)Activator.CreateInstance(v.GetType());
                foreach (object e in (IList)v)
                {
                    r.Add(CopyValue(e, depth + 1));
                }
                return r;
            }
            if (v.GetType().IsSerializable && !(v is Delegate))
            {
                object r = v.GetType().GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                    ? Activator.CreateInstance(v.GetType(), true)
                    : System.Runtime.Serialization.FormatterServices.GetUninitializedObject(v.GetType());
                CopyFields(v, r);
                return r;
            }
            // Any other reference object, such as an instance of a class without [Serializable],
            // goes to the copy as the same shared instance here; Unity does not serialize such a
            // field, so its copy keeps what its own constructor or initializer gave it.
            return v;
        }

        /// <summary>
        /// A listener on a copied object is pointed at the copy, as Unity does with a persistent
        /// call; a lambda's captured objects are remapped the same way (a call with an argument).
        /// </summary>
        private Delegate Remap(Delegate d)
        {
            object target = d.Target;
            Object mapped;
            if (target is Object && map.TryGetValue((Object)target, out mapped))
            {
                return Delegate.CreateDelegate(d.GetType(), mapped, d.Method);
            }
            // A lambda listener's closure is copied with its captured engine objects remapped, so
            // the copy keeps the lambda here; Unity copies only persistent listeners, so one added
            // with AddListener is absent from an instantiated copy.
            if (target != null && target.GetType().IsDefined(typeof(System.Runtime.CompilerServices.CompilerGeneratedAttribute), false))
            {
                object closure = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, null);
                foreach (FieldInfo f in closure.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    Object o = f.GetValue(closure) as Object;
                    if (!ReferenceEquals(o, null) && map.TryGetValue(o, out mapped))
                    {
                        f.SetValue(closure, mapped);
                    }
                }
                return Delegate.CreateDelegate(d.GetType(), closure, d.Method);
            }
            return d;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute { }
}
