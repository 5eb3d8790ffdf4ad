// Stand-in for Unity's engine (UnityEngine): the base Object with Unity's null rules, Destroy and
// Instantiate. Unity itself is not rebuilt; this is a plain stand-in that lets the game's scripts run.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int nextId = 1;
        internal int id = nextId++;
        internal bool destroyed;
        string objName = "";

        public virtual string name { get { return objName; } set { objName = value; } }
        public override string ToString() { return name + " (" + GetType().Name + ")"; }
        public override int GetHashCode() { return id; }
        public override bool Equals(object other) { return ReferenceEquals(this, other) || (other == null && destroyed); }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) && IsNull(b)) return true;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            Loop.ScheduleDestroy(obj, t);
        }
        internal virtual void DestroyNow() { destroyed = true; }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.dontDestroy = true;
        }

        public static T FindObjectOfType<T>() where T : Object { return FindObjectsOfType<T>().FirstOrDefault(); }
        public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType<T>(false); }
        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object
        {
            var list = new List<T>();
            foreach (GameObject go in GameObject.SceneObjects(includeInactive))
            {
                if (go is T g) list.Add(g);
                foreach (Component c in go.components) if (c is T t && !c.destroyed) list.Add(t);
            }
            return list.ToArray();
        }

        public static T Instantiate<T>(T original) where T : Object { return Instantiate(original, null, false); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return Instantiate(original, parent, false); }
        /// <summary>
        /// The instantiateInWorldSpace flag is ignored in this stub. The clone is always parented
        /// keeping its copied local position, rotation and scale. Unity, when the flag is true,
        /// keeps the original's world position instead.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object
        {
            return (T)Cloner.Clone(original, parent, null, null);
        }
        public static Object Instantiate(Object original, Transform parent) { return Cloner.Clone(original, parent, null, null); }
    }

    /// <summary>Unity's Instantiate rule: the whole hierarchy is cloned with its components, field
    /// values are copied, and references inside the clone point into the clone.</summary>
    static class Cloner
    {
        internal static Object Clone(Object original, Transform parent, Vector3? position, Quaternion? rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                // Assets (textures, sprites, clips) are copied as plain values.
                var copy = (Object)typeof(object).GetMethod("MemberwiseClone", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(original, null);
                copy.id = new Object().id;
                // An asset copy keeps the original's name here, unlike Unity, which appends
                // "(Clone)" to the name of any instantiated object.
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            GameObject clone = CloneTree(srcGo, map);
            clone.name = srcGo.name + "(Clone)";
            foreach (var pair in map.ToList())
                if (pair.Value is Component c) { Remap(c, map); KeepPersistentListeners((Component)pair.Key, c, map); }
            if (parent != null) clone.transform.SetParent(parent, false);
            if (position.HasValue) clone.transform.position = position.Value;
            if (rotation.HasValue) clone.transform.rotation = rotation.Value;
            clone.AfterCreate();
            if (clone.transform.parent == null) clone.AddToScene();
            clone.ActivateTree();
            return map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name, true);
            go.tag = src.tag;
            go.layer = src.layer;
            go.grows = src.grows;
            go.activeSelfRaw = src.activeSelfRaw;
            map[src] = go;
            Transform t = go.transform;
            t.CopyFrom(src.transform);
            map[src.transform] = t;
            foreach (Component c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                var cc = (Component)typeof(object).GetMethod("MemberwiseClone", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, null);
                cc.ResetForClone(go);
                FreshEvents(cc);
                ResetUnserialized(c, cc);
                go.components.Add(cc);
                map[c] = cc;
            }
            foreach (Transform child in src.transform.children.ToList())
            {
                GameObject cgo = CloneTree(child.gameObject, map);
                cgo.transform.SetParent(t, false);
            }
            return go;
        }

        /// <summary>Listeners added at run time are not serialized, so a clone's events (a button's
        /// onClick, ...) are its own and start without them.</summary>
        static void FreshEvents(Component c)
        {
            for (Type type = c.GetType(); type != null && type != typeof(Component); type = type.BaseType)
                foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (typeof(Events.UnityEventBase).IsAssignableFrom(f.FieldType) && f.GetValue(c) is object e)
                        f.SetValue(c, Activator.CreateInstance(e.GetType()));
        }

        /// <summary>Listeners that the scene file holds are serialized: the clone's events get
        /// them back, each pointed at the clone of its target.</summary>
        static void KeepPersistentListeners(Component src, Component clone, Dictionary<Object, Object> map)
        {
            for (Type type = src.GetType(); type != null && type != typeof(Component); type = type.BaseType)
                foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (f.GetValue(src) is Events.UnityEventBase e && f.GetValue(clone) is Events.UnityEventBase ce)
                        foreach (Delegate d in e.persistent)
                        {
                            Delegate call = d.Target is Object o && map.TryGetValue(o, out Object n) ? Delegate.CreateDelegate(d.GetType(), n, d.Method) : d;
                            ce.persistent.Add(call);
                            ce.Add(call);
                        }
        }

        /// <summary>Instantiate copies only what Unity serializes: a field of the game's own
        /// classes that is private without [SerializeField], or of a type Unity doesn't serialize
        /// (a dictionary, a delegate, ...), gets the value a new instance starts with.</summary>
        static void ResetUnserialized(Component src, Component clone)
        {
            Component fresh = null;
            for (Type type = src.GetType(); type != null && type.Assembly != typeof(Object).Assembly; type = type.BaseType)
                foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (Serialized(f)) continue;
                    if (fresh == null) fresh = (Component)Activator.CreateInstance(src.GetType());
                    f.SetValue(clone, f.GetValue(fresh));
                }
        }

        static bool Serialized(FieldInfo f)
        {
            if (f.IsInitOnly || f.IsNotSerialized || (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null)) return false;
            Type t = f.FieldType;
            if (t.IsArray) t = t.GetElementType();
            else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) t = t.GetGenericArguments()[0];
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
                || t.Assembly == typeof(Object).Assembly || (t.IsSerializable && !t.IsGenericType && !typeof(Delegate).IsAssignableFrom(t));
        }

        static void Remap(Component c, Dictionary<Object, Object> map)
        {
            for (Type type = c.GetType(); type != null && type != typeof(MonoBehaviour) && type != typeof(Component); type = type.BaseType)
            {
                foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.FieldType.IsValueType) continue;
                    object v = f.GetValue(c);
                    if (v == null) continue;
                    if (v is Object o) { if (map.TryGetValue(o, out Object n)) f.SetValue(c, n); }
                    else if (v is Array arr && !(v is string))
                    {
                        Array copy = (Array)arr.Clone();
                        for (int i = 0; i < copy.Length; i++)
                            if (copy.GetValue(i) is Object e && map.TryGetValue(e, out Object n)) copy.SetValue(n, i);
                        f.SetValue(c, copy);
                    }
                    else if (v is IList list && f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>))
                    {
                        var copy = (IList)Activator.CreateInstance(f.FieldType);
                        foreach (object e in list) copy.Add(e is Object eo && map.TryGetValue(eo, out Object n) ? n : e);
                        f.SetValue(c, copy);
                    }
                }
            }
        }
    }
}
