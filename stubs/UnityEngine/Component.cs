// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour: components on a GameObject, their enabled state, coroutines and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
namespace UnityEngine
{
    public class Component : Object
    {
        [NonSerialized] internal GameObject go;
        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go?.transform; } }
        public override string name { get { return go?.name; } set { go.name = value; } }
        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public Component GetComponent(string type) { return go.GetComponent(type); }
        public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(); }
        public T GetComponentInParent<T>() { return go.GetComponentInParent<T>(); }
        public void SendMessage(string methodName) { go.SendMessage(methodName); }
        // Engine components that hold time-driven state (Animator, AudioSource, ParticleSystem) advance here each frame.
        internal virtual void Tick(float dt) { }
        internal virtual bool Ticks { get { return false; } }
    }

    public class Behaviour : Component
    {
        bool mEnabled = true;
        [NonSerialized] internal bool awoken, enableSent;
        public bool enabled
        {
            get { return mEnabled; }
            set { if (mEnabled == value) return; mEnabled = value; if (go != null && go.live) Host.SyncEnabled(this); }
        }
        public bool isActiveAndEnabled { get { return mEnabled && go != null && go.live; } }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine) { return Host.StartCoroutine(this, routine, null); }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = Host.FindMethod(GetType(), methodName, value != null);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            var e = m.Invoke(this, m.GetParameters().Length == 1 ? new[] { value } : null) as IEnumerator;
            return e == null ? null : Host.StartCoroutine(this, e, methodName);
        }
        public void StopAllCoroutines() { Host.StopCoroutines(this, c => true); }

        public void Invoke(string methodName, float time) { Host.invokes.Add(new Host.Invocation { owner = this, method = methodName, at = Time.time + time }); }
        public void CancelInvoke() { Host.invokes.RemoveAll(i => i.owner == (object)this); }
    }

    // Yield instructions a coroutine may wait on.
    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction { internal readonly float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    // Waited on while keepWaiting is true (WWW and other asynchronous loads derive from it).
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal string method;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal float resumeAt;
        internal int frame;
        internal bool done;
    }
}
