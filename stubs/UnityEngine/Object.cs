// Stand-in for UnityEngine.Object: names, destruction, copying (Instantiate) and lookup of engine objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
namespace UnityEngine
{
    public class Object
    {
        [NonSerialized] internal bool destroyed;
        [NonSerialized] string mName;
        public virtual string name { get { return mName; } set { mName = value; } }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public static bool operator ==(Object a, Object b) { bool an = IsNull(a), bn = IsNull(b); return an || bn ? an && bn : ReferenceEquals(a, b); }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object o) { return o is Object ob ? this == ob : o == null && destroyed; }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        public static void Destroy(Object o) { Destroy(o, 0f); }
        public static void Destroy(Object o, float t) { Host.Destroy(o, t); }
        public static void DestroyObject(Object o) { Destroy(o, 0f); }
        public static void DestroyImmediate(Object o) { Host.DestroyNow(o); }
        public static void DontDestroyOnLoad(Object o)
        {
            GameObject g = o as GameObject ?? (o as Component)?.gameObject;
            // As Unity: only a root is kept; a child goes with its scene's root.
            if (g != null && g.transform.parent != null) Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
            else if (g != null) g.kept = true;
        }

        public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, null); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Clone(original, parent, null); }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static Object FindObjectOfType(Type type)
        {
            foreach (GameObject g in Host.AllLive())
            {
                if (type.IsInstanceOfType(g)) return g;
                foreach (Component c in g.components) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            }
            return null;
        }
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var r = new List<T>();
            // Only components are collected here, so FindObjectsOfType<GameObject>() gives an
            // empty array in this stub, unlike Unity, which returns the GameObjects.
            foreach (GameObject g in Host.AllLive()) foreach (Component c in g.components) if (!c.destroyed && c is T t) r.Add(t);
            return r.ToArray();
        }

        // Deep copy (Unity's rule): the hierarchy with its components; fields that point inside the copied
        // hierarchy point at the copies, others stay. The copy wakes (Awake/OnEnable) once it is in the scene.
        static Object Clone(Object original, Transform parent, Tuple<Vector3, Quaternion> at)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            // An Object that is neither a GameObject nor a Component is copied member by member
            // here, so arrays, lists and other objects it holds are shared with the original,
            // unlike Unity, which copies the serialized data.
            if (src == null) { var o = (Object)original.MemberwiseClone(); o.name = original.name + "(Clone)"; return o; }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject copy = CloneTree(src, map);
            foreach (var kv in new List<KeyValuePair<object, object>>(map))
                if (kv.Key is Component c && !(c is Transform)) CopyFields(c, kv.Value, c.GetType(), map);
            copy.name = src.name + "(Clone)";
            Transform t = copy.transform;
            if (parent == null) { t.localPosition = src.transform.position; t.localRotation = src.transform.rotation; t.localScale = src.transform.lossyScale; }
            if (at != null) { t.localPosition = at.Item1; t.localRotation = at.Item2; }
            copy.asset = false;
            if (parent != null) t.SetParent(parent, false); else { Host.roots.Add(copy); Host.Sync(copy); }
            return (Object)map[original];
        }

        static GameObject CloneTree(GameObject s, Dictionary<object, object> map)
        {
            var d = new GameObject(s.name, true);
            d.activeSelf0 = s.activeSelf0;
            map[s] = d; map[s.transform] = d.transform;
            d.transform.localPosition = s.transform.localPosition; d.transform.localRotation = s.transform.localRotation; d.transform.localScale = s.transform.localScale;
            foreach (Component c in s.components)
            {
                if (c is Transform || c.destroyed) continue;
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.go = d; d.components.Add(n); map[c] = n;
            }
            foreach (Transform ch in s.transform.children)
            {
                if (ch.destroyed) continue;
                Transform dc = CloneTree(ch.gameObject, map).transform;
                dc.mParent = d.transform; d.transform.children.Add(dc);
            }
            return d;
        }

        static void CopyFields(object src, object dst, Type type, Dictionary<object, object> map)
        {
            for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsNotSerialized) f.SetValue(dst, Remap(f.GetValue(src), f.GetValue(dst), map));
        }

        static object Remap(object v, object fresh, Dictionary<object, object> map)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out object r) ? r : o;
            Type t = v.GetType();
            if (v is string || t.IsValueType) return v;
            if (map.TryGetValue(v, out object done)) return done;
            if (v is Delegate d)
            {
                Delegate res = null;
                foreach (Delegate one in d.GetInvocationList())
                    res = Delegate.Combine(res, one.Target is Object ot && map.TryGetValue(ot, out object nt) ? Delegate.CreateDelegate(one.GetType(), nt, one.Method) : one);
                return res;
            }
            if (v is Array a)
            {
                var na = Array.CreateInstance(t.GetElementType(), a.Length); map[v] = na;
                for (int i = 0; i < a.Length; i++) na.SetValue(Remap(a.GetValue(i), null, map), i);
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t); map[v] = nl;
                foreach (object e in (IList)v) nl.Add(Remap(e, null, map));
                return nl;
            }
            if (t.IsSerializable && t.Assembly != typeof(object).Assembly && !(t.Namespace ?? "").StartsWith("System"))
            {
                object n = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t); map[v] = n;
                CopyFields(v, n, t, map);
                return n;
            }
            return fresh ?? v;
        }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }
}
