// The host's side of the engine stand-in: what Unity's player and scene files do and the game's
// scripts don't see. Scenes are built by builders that the host registers per scene name; a
// component created for a scene or a prefab gets in each serialized field that is still null what
// the scene file would have held: a blank placeholder for an object reference, "" for a string,
// an empty list or array and a new instance of a [Serializable] plain class, its fields filled alike.
// Not part of Unity's API.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace StandIns
{
    public static class Host
    {
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
        const int MaxDepth = 3;

        /// <summary>Starts a fresh player: no objects, time 0, PlayerPrefs read from the given
        /// persistent data folder.</summary>
        public static void Reset(string persistentDataPath)
        {
            foreach (GameObject go in GameObject.roots.ToList()) go.DestroyNow();
            GameObject.roots.Clear();
            Loop.Reset();
            scenes.Clear();
            resources.Clear();
            Application.Reset(persistentDataPath);
            PlayerPrefs.Load();
            UnityEngine.SceneManagement.SceneManager.Reset();
        }

        public static void RegisterScene(string name, Action build) { scenes[name] = build; }
        public static void SetResource(string path, Object asset) { resources[path] = asset; }

        /// <summary>A listener as a scene or prefab file holds it: unlike one added at run time,
        /// Instantiate keeps it in the clone, calling the clone of its target.</summary>
        public static void AddPersistentListener<T0>(UnityEngine.Events.UnityEvent<T0> e, UnityEngine.Events.UnityAction<T0> call)
        {
            e.persistent.Add(call);
            e.AddListener(call);
        }
        public static void AddPersistentListener(UnityEngine.Events.UnityEvent e, UnityEngine.Events.UnityAction call)
        {
            e.persistent.Add(call);
            e.AddListener(call);
        }

        /// <summary>Creates a scene object with its components, lets the setup fill what
        /// placeholders can't, fills the reference fields still empty with placeholders, then
        /// activates it (Awake, OnEnable) when active is true.</summary>
        public static GameObject Spawn(string name, Transform parent, bool active, Action<GameObject> setup, params Type[] types)
        {
            var go = new GameObject(name, true);
            go.activeSelfRaw = false;
            if (parent != null) go.transform.SetParent(parent, false);
            else go.AddToScene();
            foreach (Type t in types) go.AddComponent(t);
            setup?.Invoke(go);
            foreach (Component c in go.components.ToList()) if (!(c is Transform)) Fill(c, 1);
            go.SetActive(active);
            return go;
        }
        public static T Spawn<T>(string name, Transform parent = null, bool active = true, Action<T> setup = null) where T : Component
        {
            GameObject go = Spawn(name, parent, active, g => setup?.Invoke(g.GetComponent<T>()), typeof(T));
            return go.GetComponent<T>();
        }
        /// <summary>A prefab asset: outside the scene, so its components get no messages until it
        /// is instantiated. Like a placeholder it grows the children and components asked of it.</summary>
        public static GameObject Prefab(string name, Action<GameObject> setup, params Type[] types)
        {
            var go = new GameObject(name, true) { grows = true, fillDepth = 1 };
            foreach (Type t in types) go.AddComponent(t);
            setup?.Invoke(go);
            foreach (Component c in go.components.ToList()) if (!(c is Transform)) Fill(c, 1);
            return go;
        }

        internal static GameObject Placeholder(Type type, int depth)
        {
            var go = new GameObject(type.Name, true);
            go.grows = true;
            go.fillDepth = depth;
            go.AddToScene();
            return go;
        }

        internal static void Fill(Component c, int depth)
        {
            if (depth > MaxDepth) return;
            for (Type type = c.GetType(); type != null && type.Assembly != typeof(Object).Assembly; type = type.BaseType)
                FillFields(c, type, depth);
            if (c.GetType().Assembly == typeof(Object).Assembly) FillFields(c, c.GetType(), depth);
        }

        static void FillFields(object c, Type type, int depth)
        {
            foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (f.IsInitOnly || f.IsNotSerialized) continue;
                if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                if (f.GetValue(c) != null) continue;
                Type ft = f.FieldType;
                if (ft == typeof(string))
                    f.SetValue(c, "");
                else if (ft.IsArray && ft.GetArrayRank() == 1)
                    f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
                else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
                    f.SetValue(c, Activator.CreateInstance(ft));
                else if (ft == typeof(GameObject))
                    f.SetValue(c, Placeholder(ft, depth));
                else if (typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract)
                    f.SetValue(c, Placeholder(ft, depth).GetComponent(ft));
                else if (ft.IsClass && ft.IsSerializable && !ft.IsAbstract && !ft.IsGenericType && !typeof(Delegate).IsAssignableFrom(ft))
                {
                    object o = Activator.CreateInstance(ft);
                    f.SetValue(c, o);
                    if (depth < MaxDepth) FillFields(o, ft, depth + 1);
                }
            }
        }
    }
}
