// Stand-in for Unity's engine (UnityEngine): Component, Behaviour and MonoBehaviour with Unity's
// message order (Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy), coroutines and
// Invoke. Unity itself is not rebuilt.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Component : Object
    {
        GameObject owner;
        internal void Attach(GameObject go) { owner = go; }
        internal virtual void ResetForClone(GameObject go) { owner = go; id = new Object().id; destroyed = false; }

        public GameObject gameObject { get { return owner; } }
        public Transform transform { get { return owner.transform; } }
        public override string name { get { return owner != null ? owner.name : ""; } set { owner.name = value; } }
        public T GetComponent<T>() { return owner.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return owner.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return owner.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>() { return owner.GetComponentsInChildren<T>(); }
        public T GetComponentInParent<T>() { return owner.GetComponentInParent<T>(); }

        internal override void DestroyNow()
        {
            if (destroyed) return;
            if (this is MonoBehaviour mb) { mb.Deactivate(); mb.OnDestroyed(); }
            destroyed = true;
            owner.components.Remove(this);
        }
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;
        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                if (this is MonoBehaviour mb)
                {
                    if (value && gameObject.Live) mb.Activate();
                    else if (!value) mb.Disable();
                }
            }
        }
        public bool isActiveAndEnabled { get { return isEnabled && gameObject != null && gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, onEnabled, started;
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        internal override void ResetForClone(GameObject go)
        {
            base.ResetForClone(go);
            awoken = onEnabled = started = false;
            typeof(MonoBehaviour).GetField("coroutines", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(this, new List<Coroutine>());
        }

        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static MethodInfo Find(Type type, string name)
        {
            lock (methods)
            {
                if (methods.TryGetValue((type, name), out MethodInfo m)) return m;
                for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(x => x.Name == name && x.GetParameters().Length <= 1).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
                    if (m != null) break;
                }
                methods[(type, name)] = m;
                return m;
            }
        }

        /// <summary>Calls a Unity message by name; an exception is logged as Unity does and the
        /// frame goes on.</summary>
        internal object Call(string message, object arg = null)
        {
            MethodInfo m = Find(GetType(), message);
            if (m == null) return null;
            try
            {
                object r = m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { arg });
                if (r is IEnumerator e && m.ReturnType == typeof(IEnumerator)) StartCoroutine(e);
                return r;
            }
            catch (TargetInvocationException ex)
            {
                Debug.LogException(ex.InnerException);
                return null;
            }
        }

        internal void Activate()
        {
            if (destroyed) return;
            if (!awoken) { awoken = true; Call("Awake"); }
            if (enabled && !onEnabled && !destroyed && gameObject.Live) { onEnabled = true; Call("OnEnable"); }
        }
        internal void Disable()
        {
            if (!onEnabled) return;
            onEnabled = false;
            Call("OnDisable");
        }
        internal void Deactivate()
        {
            StopAllCoroutines();
            Disable();
        }
        internal void OnDestroyed()
        {
            if (awoken) Call("OnDestroy");
            CancelInvoke();
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(this, routine);
            coroutines.Add(co);
            co.Step();
            return co;
        }
        /// <summary>As in Unity, only a coroutine that this behaviour started is stopped.</summary>
        public void StopCoroutine(Coroutine routine)
        {
            if (routine == null || !coroutines.Remove(routine)) return;
            routine.Stop();
        }
        public void StopAllCoroutines()
        {
            foreach (Coroutine co in coroutines.ToList()) co.Stop();
            coroutines.Clear();
        }

        public void CancelInvoke() { Loop.CancelInvoke(this, null); }
        public static void print(object message) { Debug.Log(message); }
    }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message) { }
    }
}
