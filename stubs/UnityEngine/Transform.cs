// Stand-in for UnityEngine.Transform: parent and children, local and world position, rotation and scale.
using System;
using System.Collections;
using System.Collections.Generic;
namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform mParent;
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent { get { return mParent; } set { SetParent(value, true); } }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, mParent)) return;
            if (p == this || (p != null && p.IsChildOf(this))) { Debug.LogError("Cannot make a transform its own child"); return; }
            Vector3 wp = position, ws = lossyScale; Quaternion wr = rotation;
            GameObject g = gameObject;
            bool wasAsset = root.gameObject.asset;
            if (mParent != null) mParent.children.Remove(this); else Host.roots.Remove(g);
            mParent = p;
            if (p != null) p.children.Add(this);
            else { g.asset = wasAsset; if (!wasAsset) Host.roots.Add(g); }
            if (worldPositionStays)
            {
                position = wp; rotation = wr;
                Vector3 ps = p != null ? p.lossyScale : Vector3.one;
                localScale = new Vector3(ps.x == 0 ? ws.x : ws.x / ps.x, ps.y == 0 ? ws.y : ws.y / ps.y, ps.z == 0 ? ws.z : ws.z / ps.z);
            }
            Host.Sync(g);
        }
        public Transform root { get { Transform t = this; while (t.mParent != null) t = t.mParent; return t; } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }
        /// <summary>
        /// The children are enumerated from a copy taken when the loop starts, so reparenting or
        /// adding children during a foreach does not change what the loop visits, unlike Unity,
        /// whose enumerator reads each child by index as it goes.
        /// </summary>
        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
        public bool IsChildOf(Transform p) { for (Transform t = this; t != null; t = t.mParent) if (t == (object)p) return true; return false; }

        // "a/b/c" looks among children, inactive ones included; null when a step is absent.
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                Transform next = null;
                foreach (Transform c in t.children) if (!c.destroyed && c.gameObject.name == part) { next = c; break; }
                if (next == null) return null;
                t = next;
            }
            return t;
        }
        public Transform FindChild(string path) { return Find(path); }

        public Vector3 position
        {
            get { return mParent != null ? mParent.TransformPoint(localPosition) : localPosition; }
            set { localPosition = mParent != null ? mParent.InverseTransformPoint(value) : value; }
        }
        public Quaternion rotation
        {
            get { return mParent != null ? mParent.rotation * localRotation : localRotation; }
            set { localRotation = mParent != null ? Quaternion.Inverse(mParent.rotation) * value : value; }
        }
        public Vector3 lossyScale { get { return mParent != null ? Vector3.Scale(mParent.lossyScale, localScale) : localScale; } }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 v = localRotation * Vector3.Scale(localScale, p) + localPosition;
            return mParent != null ? mParent.TransformPoint(v) : v;
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if (mParent != null) p = mParent.InverseTransformPoint(p);
            Vector3 v = Quaternion.Inverse(localRotation) * (p - localPosition);
            Vector3 s = localScale;
            return new Vector3(s.x == 0 ? 0 : v.x / s.x, s.y == 0 ? 0 : v.y / s.y, s.z == 0 ? 0 : v.z / s.z);
        }
        public void Rotate(Vector3 euler) { localRotation = localRotation * Quaternion.Euler(euler); }
        public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z)); }
    }
}
