// Stand-in for UnityEngine.GameObject: a named node holding components, active or not, in the scene or an asset (prefab).
using System;
using System.Collections.Generic;
namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal bool activeSelf0 = true, live, asset, kept;
        [NonSerialized] readonly Transform mTransform;

        public GameObject(string name) : this(name, false) { }
        internal GameObject(string name, bool asset)
        {
            this.name = name; this.asset = asset;
            mTransform = new Transform { go = this };
            components.Add(mTransform);
            if (!asset) { Host.roots.Add(this); live = true; }
        }

        public Transform transform { get { return mTransform; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return activeSelf0; } }
        public bool activeInHierarchy { get { return live; } }
        /// <summary>
        /// Only stored here, while Unity uses the layer for camera culling and physics.
        /// </summary>
        public int layer { get; set; }
        public void SetActive(bool value)
        {
            if (destroyed || activeSelf0 == value) return;
            activeSelf0 = value;
            Host.Sync(this);
        }

        public static GameObject Find(string name) { return Host.FindActive(name); }

        public T GetComponent<T>() { foreach (Component c in components) if (!c.destroyed && c is T t) return t; return default(T); }
        public Component GetComponent(Type type) { foreach (Component c in components) if (!c.destroyed && type.IsInstanceOfType(c)) return c; return null; }
        public Component GetComponent(string type) { foreach (Component c in components) if (!c.destroyed && c.GetType().Name == type) return c; return null; }
        public T[] GetComponents<T>() { var r = new List<T>(); foreach (Component c in components) if (!c.destroyed && c is T t) r.Add(t); return r.ToArray(); }
        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            if (!includeInactive && !activeSelf0) return default(T);
            T t = GetComponent<T>(); if (t != null) return t;
            foreach (Transform ch in transform.children) { t = ch.gameObject.GetComponentInChildren<T>(includeInactive); if (t != null) return t; }
            return default(T);
        }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { var r = new List<T>(); Collect(r, includeInactive); return r.ToArray(); }
        void Collect<T>(List<T> r, bool includeInactive)
        {
            if (!includeInactive && !activeSelf0) return;
            r.AddRange(GetComponents<T>());
            foreach (Transform ch in transform.children) ch.gameObject.Collect(r, includeInactive);
        }
        /// <summary>
        /// Climbs through inactive parents too, while Unity's form without arguments returns only
        /// components on active objects.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent) { T c = t.gameObject.GetComponent<T>(); if (c != null) return c; }
            return default(T);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform)) return null;
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            components.Add(c);
            if (live) Host.Wake(c);
            return c;
        }

        // Calls the method on every component (public or not), with or without the argument; not on inactive objects.
        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!live) return;
            bool any = false;
            foreach (Component c in components.ToArray()) if (!c.destroyed && c is MonoBehaviour) any |= Host.Call(c, methodName, value, true);
            if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
    }
}
