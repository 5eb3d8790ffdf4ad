// Stand-in for Unity's engine (UnityEngine): GameObject with its components, tags, activation and
// Unity's lifecycle order. Unity itself is not rebuilt.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfRaw = true;
        internal bool dontDestroy;
        /// <summary>Set on a blank placeholder that stands for scene data: GetComponent grows a
        /// blank component and GetChild grows blank children.</summary>
        internal bool grows;
        internal int fillDepth;
        Transform trans;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, true) { AfterCreate(); AddToScene(); }
        internal GameObject(string name, bool raw)
        {
            this.name = name;
            // Every object here gets a RectTransform, even outside a canvas, where Unity gives a
            // plain Transform.
            trans = new RectTransform();
            trans.Attach(this);
            components.Add(trans);
        }
        internal void AfterCreate() { }
        internal void AddToScene()
        {
            if (!roots.Contains(this)) roots.Add(this);
        }

        public Transform transform { get { return trans; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any string is accepted as a tag here, where Unity rejects a tag that is not defined in
        /// the project.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool activeSelf { get { return activeSelfRaw; } }
        public bool activeInHierarchy
        {
            get
            {
                if (destroyed) return false;
                for (Transform t = trans; t != null; t = t.parent) if (!t.gameObject.activeSelfRaw) return false;
                return true;
            }
        }
        internal bool InScene { get { return roots.Contains(trans.root.gameObject); } }
        internal bool Live { get { return activeInHierarchy && InScene; } }

        public void SetActive(bool value)
        {
            if (activeSelfRaw == value) return;
            bool wasLive = Live;
            activeSelfRaw = value;
            if (!wasLive && Live) ActivateTree();
            else if (wasLive && !Live) DeactivateTree();
        }

        internal void ActivateTree()
        {
            if (!Live) return;
            foreach (GameObject go in Subtree(true))
            {
                if (!go.activeSelfRaw || !go.Live) continue;
                foreach (Component c in go.components.ToList())
                    if (c is MonoBehaviour mb && !mb.destroyed) mb.Activate();
            }
        }
        internal void DeactivateTree()
        {
            foreach (GameObject go in Subtree(true))
                foreach (Component c in go.components.ToList())
                    if (c is MonoBehaviour mb) mb.Deactivate();
        }
        internal IEnumerable<GameObject> Subtree(bool self)
        {
            if (self) yield return this;
            foreach (Transform child in trans.children.ToList())
                foreach (GameObject g in child.gameObject.Subtree(true)) yield return g;
        }

        internal static IEnumerable<GameObject> SceneObjects(bool includeInactive)
        {
            foreach (GameObject root in roots.ToList())
                foreach (GameObject go in root.Subtree(true))
                    if (!go.destroyed && (includeInactive || go.activeInHierarchy)) yield return go;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform) || type == typeof(RectTransform)) return trans;
            var c = (Component)Activator.CreateInstance(type);
            c.Attach(this);
            components.Add(c);
            if (c is MonoBehaviour mb && Live) mb.Activate();
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type)
        {
            foreach (Component c in components) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            // On a placeholder (grows set), a missing component is created, attached and filled,
            // where Unity would return null.
            if (grows && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract)
            {
                var c = (Component)Activator.CreateInstance(type);
                c.Attach(this);
                components.Add(c);
                StandIns.Host.Fill(c, fillDepth + 1);
                if (c is MonoBehaviour mb && Live) mb.Activate();
                return c;
            }
            return null;
        }
        public T[] GetComponents<T>() { return components.Where(c => !c.destroyed).OfType<T>().ToArray(); }
        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            foreach (GameObject go in Subtree(true))
            {
                if (!includeInactive && !go.activeInHierarchy && go != this) continue;
                foreach (Component c in go.components) if (!c.destroyed && c is T t) return t;
            }
            return grows ? GetComponent<T>() : default(T);
        }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            foreach (GameObject go in Subtree(true))
            {
                if (!includeInactive && !go.activeInHierarchy && go != this) continue;
                foreach (Component c in go.components) if (!c.destroyed && c is T t) list.Add(t);
            }
            return list.ToArray();
        }
        public T GetComponentInParent<T>()
        {
            // This also searches inactive ancestors, unlike Unity's GetComponentInParent without
            // arguments, which skips inactive objects.
            for (Transform t = trans; t != null; t = t.parent)
                foreach (Component c in t.gameObject.components) if (!c.destroyed && c is T r) return r;
            return grows ? GetComponent<T>() : default(T);
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            // A tag that nothing carries gives null here, and so does one that is not defined at
            // all, which Unity instead rejects with an exception.
            return SceneObjects(false).FirstOrDefault(g => g.tag == tag);
        }

        internal override void DestroyNow()
        {
            if (destroyed) return;
            DeactivateTree();
            foreach (GameObject go in Subtree(true).Reverse().ToList())
            {
                foreach (Component c in go.components.ToList())
                {
                    if (c is MonoBehaviour mb) mb.OnDestroyed();
                    c.destroyed = true;
                }
                go.destroyed = true;
            }
            if (trans.parent != null) trans.parent.children.Remove(trans);
            roots.Remove(this);
        }
    }
}
