// The Player's scene-building kit: makes the objects a scene holds, in code, and fills each
// serialized field the scene leaves unset (blank art, empty arrays, the scene's own component).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Player
{
    /// <summary>
    /// Every object made through Obj waits in s_Made until Fill or Finish handles it, so objects
    /// are built and wired first and filled last.
    /// </summary>
    public static class SceneKit
    {
        // Length of an unset array of art: long enough for every index the game's code uses.
        public const int ART_ARRAY_LENGTH = 16;

        static readonly List<GameObject> s_Made = new List<GameObject>();

        public static GameObject Obj(string name, Transform parent = null, bool active = true)
        {
            GameObject go = new GameObject(name);
            if (!active)
                go.SetActive(false);
            if (parent != null)
                go.transform.SetParent(parent, false);
            s_Made.Add(go);
            return go;
        }

        public static GameObject Obj(string name, GameObject parent, bool active = true)
        {
            return Obj(name, parent != null ? parent.transform : null, active);
        }

        public static T Add<T>(string name, Transform parent = null, bool active = true) where T : Component
        {
            return Obj(name, parent, active).AddComponent<T>();
        }

        public static T Add<T>(string name, GameObject parent, bool active = true) where T : Component
        {
            return Obj(name, parent, active).AddComponent<T>();
        }

        public static Text Label(string name, Transform parent, string text = "", bool active = true)
        {
            Text t = Add<Text>(name, parent, active);
            t.text = text;
            return t;
        }

        // A button wired to a handler, as the scene's Button.onClick would be (a copy of it calls the copy's handler).
        public static Button Button(string name, Transform parent, string caption, Action onClick, bool active = true)
        {
            GameObject go = Obj(name, parent, active);
            Button b = go.AddComponent<Button>();
            go.AddComponent<Image>();
            Label("Text", go.transform, caption);
            if (onClick != null)
                b.onClick.AddListener((UnityAction)Delegate.CreateDelegate(typeof(UnityAction), onClick.Target, onClick.Method));
            return b;
        }

        // A button whose handler takes an argument: the scene's call with the argument it gives.
        public static Button Button<T>(string name, Transform parent, string caption, Action<T> onClick, T argument, bool active = true)
        {
            Button b = Button(name, parent, caption, null, active);
            // Stored with its argument, which Commands.Tap compares as invariant-culture text: a
            // handler given 3 is reached by "tap Class.Method 3".
            b.onClick.AddPersistentListener((UnityAction<T>)Delegate.CreateDelegate(typeof(UnityAction<T>), onClick.Target, onClick.Method), argument);
            return b;
        }

        public static GameObject Prefab(string path, GameObject go)
        {
            // Filled before registration; Fill also drops these objects from s_Made, so Finish
            // does not fill them again.
            Fill(go);
            Engine.RegisterPrefab(path, go);
            return go;
        }

        public static GameObject Template(GameObject go)
        {
            Fill(go);
            Engine.MakePrefab(go);
            return go;
        }

        // Ends a scene build: every object made since the last call gets its unset fields filled.
        public static void Finish()
        {
            // The snapshot is both the list to walk and the scope in which component fields find
            // their values; clearing s_Made lets the next build start empty.
            List<GameObject> made = new List<GameObject>(s_Made);
            s_Made.Clear();
            foreach (GameObject go in made)
            {
                // Unity's bool conversion skips objects destroyed since they were made.
                if (go)
                    FillOne(go, made);
            }
        }

        public static void Fill(GameObject root)
        {
            List<GameObject> all = new List<GameObject>();
            // Includes the root and inactive descendants.
            foreach (Transform t in root.GetComponentsInChildren<Transform>(true))
                all.Add(t.gameObject);
            foreach (GameObject go in all)
            {
                FillOne(go, all);
                s_Made.Remove(go);
            }
        }

        static void FillOne(GameObject go, List<GameObject> scope)
        {
            foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
            {
                // Only components whose class has no namespace are filled, so Unity, UI and Spine
                // components, and the kit's own Player.Scenes classes, keep their defaults.
                if (mb == null || mb.GetType().Namespace != null)
                    continue;
                // DeclaredOnly returns only each level's own fields, so walking up to
                // MonoBehaviour is what reaches the private serialized fields of base classes.
                for (Type t = mb.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null)
                            continue;
                        // Only null references are replaced, so values a builder set stay as they
                        // are, and value-type fields are never touched.
                        if (f.GetValue(mb) == null)
                            f.SetValue(mb, Blank(f.FieldType, f.Name, scope));
                    }
                }
            }
        }

        static object Blank(Type type, string name, List<GameObject> scope)
        {
            if (type == typeof(string))
                return "";
            // Order matters: string is caught first, then a single piece of art, then arrays. A
            // field m_Icons whose elements are art gets sixteen blank assets named m_Icons0 to
            // m_Icons15, while an array of components or plain values is left empty.
            if (IsArt(type))
                return MakeArt(type, name);
            if (type.IsArray)
            {
                Type e = type.GetElementType();
                Array a = Array.CreateInstance(e, IsArt(e) ? ART_ARRAY_LENGTH : 0);
                for (int i = 0; i < a.Length; i++)
                    a.SetValue(MakeArt(e, name + i), i);
                return a;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                return Activator.CreateInstance(type);
            // A component field takes the first matching component found in scope order, or stays
            // null when there is none.
            if (typeof(Component).IsAssignableFrom(type))
            {
                foreach (GameObject go in scope)
                {
                    if (go)
                    {
                        Component c = go.GetComponent(type);
                        if (c != null)
                            return c;
                    }
                }
            }
            return null;
        }

        static bool IsArt(Type t)
        {
            // Art means an instantiable asset type: a Unity Object that is neither a Component nor
            // a GameObject and has a public parameterless constructor.
            return typeof(Object).IsAssignableFrom(t) && !typeof(Component).IsAssignableFrom(t) && t != typeof(GameObject)
                && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null;
        }

        static Object MakeArt(Type t, string name)
        {
            Object o = (Object)Activator.CreateInstance(t);
            o.name = name;
            return o;
        }
    }
}
