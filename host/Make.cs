// Helpers for building what a Unity scene or prefab would hold: objects with components, the
// fields a designer would set, and the UI elements a screen's fields name.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace Crossing.Host
{
    internal static class Make
    {
        /// <summary>The inactive root that prefabs sit under, so they get no messages.</summary>
        public static Transform PrefabRoot;

        public static GameObject Object(string name, Transform parent = null, params Type[] components)
        {
            GameObject go = new GameObject(name, components);
            if (parent != null)
            {
                go.transform.SetParent(parent, false);
            }
            return go;
        }

        public static GameObject Object(string name, Transform parent, Vector3 position, params Type[] components)
        {
            GameObject go = Object(name, parent, components);
            go.transform.localPosition = position;
            return go;
        }

        public static T Add<T>(GameObject go, Action<T> set = null) where T : Component
        {
            T c = go.GetComponent<T>() ?? go.AddComponent<T>();
            set?.Invoke(c);
            return c;
        }

        /// <summary>A prefab: an active object under the inactive prefab root.</summary>
        public static GameObject Prefab(string name, params Type[] components)
        {
            return Object(name, PrefabRoot, components);
        }

        /// <summary>A UI element under a parent.</summary>
        public static GameObject Ui(string name, Transform parent, params Type[] components)
        {
            GameObject go = Object(name, parent, typeof(RectTransform));
            foreach (Type t in components)
            {
                go.AddComponent(t);
            }
            return go;
        }

        /// <summary>A button with a text label under it.</summary>
        public static Button Button(string name, Transform parent)
        {
            GameObject go = Ui(name, parent, typeof(Image), typeof(Button));
            Ui("Text", go.transform, typeof(Text)).GetComponent<Text>().text = name;
            return go.GetComponent<Button>();
        }

        /// <summary>Sets a member that a designer sets in the inspector, private setters included.</summary>
        public static void Set(object target, string member, object value)
        {
            Type t = target.GetType();
            PropertyInfo p = t.GetProperty(member, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (p != null)
            {
                p.SetValue(target, value);
                return;
            }
            t.GetField(member, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
        }

        /// <summary>Makes a UI element for each null public field of a UI type, named after the field.</summary>
        public static void Fill(Component screen)
        {
            foreach (FieldInfo f in screen.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                if (f.GetValue(screen) as UnityEngine.Object != null || f.Name.EndsWith("Prefab"))
                {
                    continue;
                }
                Type t = f.FieldType;
                object value = null;
                if (t == typeof(Button))
                {
                    value = Button(f.Name, screen.transform);
                }
                else if (t == typeof(InputField))
                {
                    GameObject go = Ui(f.Name, screen.transform, typeof(Image), typeof(InputField));
                    InputField field = go.GetComponent<InputField>();
                    field.textComponent = Ui("Text", go.transform, typeof(Text)).GetComponent<Text>();
                    value = field;
                }
                else if (t == typeof(Text) || t == typeof(Image))
                {
                    value = Ui(f.Name, screen.transform, t).GetComponent(t);
                }
                else if (t == typeof(RectTransform) || t == typeof(Transform))
                {
                    value = Ui(f.Name, screen.transform).transform;
                }
                else if (t == typeof(GameObject))
                {
                    value = Ui(f.Name, screen.transform);
                }
                if (value != null)
                {
                    f.SetValue(screen, value);
                }
            }
        }
    }
}
