// Stand-in for Unity's GameObject: components, active self / in hierarchy, layer, tag, scene
// membership, component look-ups and SendMessage by reflection.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum SendMessageOptions
    {
        RequireReceiver,
        DontRequireReceiver
    }

    public sealed class GameObject : Object
    {
        private static readonly List<GameObject> all = new List<GameObject>();

        internal readonly List<Component> components = new List<Component>();
        internal SceneData sceneData;
        private bool activeSelfValue = true;

        /// <summary>
        /// Any int is stored here. Unity accepts only layers 0 to 31 and logs an error for any
        /// other value.
        /// </summary>
        public int layer;
        /// <summary>
        /// Any string can be stored here. Unity throws when a tag is set that is not defined in the
        /// project's tag list.
        /// </summary>
        public string tag = "Untagged";

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, new Type[0])
        {
        }

        public GameObject(string name, params Type[] components) : this(name, true)
        {
            foreach (Type t in components)
            {
                AddComponent(t);
            }
        }

        internal GameObject(string name, bool withTransform)
        {
            this.name = name;
            sceneData = SceneManager.TargetScene;
            all.Add(this);
            if (withTransform)
            {
                Attach(new Transform());
            }
        }

        internal static List<GameObject> AllObjects()
        {
            return new List<GameObject>(all);
        }

        internal static void Forget(GameObject go)
        {
            all.Remove(go);
        }

        public Transform transform
        {
            get { return components.Count > 0 ? components[0] as Transform : null; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return activeSelfValue; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (isDestroyed || !activeSelfValue)
                {
                    return false;
                }
                Transform p = transform.parent;
                return p == null || p.gameObject.activeInHierarchy;
            }
        }

        internal void MoveToScene(SceneData data)
        {
            sceneData = data;
        }

        public void SetActive(bool value)
        {
            if (activeSelfValue == value)
            {
                return;
            }
            bool was = activeInHierarchy;
            activeSelfValue = value;
            EngineLoop.HierarchyActivationChanged(this, was);
        }

        internal void Attach(Component c)
        {
            c.go = this;
            components.Add(c);
            EngineLoop.Register(c);
        }

        internal void Detach(Component c)
        {
            components.Remove(c);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                return ReplaceTransform(type);
            }
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type needed in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                {
                    if (needed != null && GetComponent(needed) == null)
                    {
                        AddComponent(needed);
                    }
                }
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            Cloner.InitSerialized(c);
            Attach(c);
            if (activeInHierarchy)
            {
                EngineLoop.Activate(c);
            }
            return c;
        }

        /// <summary>A RectTransform takes the place of the plain Transform, as in Unity.</summary>
        private Component ReplaceTransform(Type type)
        {
            Transform old = transform;
            if (old != null && type.IsInstanceOfType(old))
            {
                return old;
            }
            Transform t = (Transform)Activator.CreateInstance(type, true);
            t.go = this;
            if (old != null)
            {
                t.TakeOver(old);
                components[0] = t;
                old.isDestroyed = true;
            }
            else
            {
                components.Insert(0, t);
            }
            return t;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T t)
                {
                    return t;
                }
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in components)
            {
                if (c is T t)
                {
                    list.Add(t);
                }
            }
            return list.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T[] found = GetComponentsInChildren<T>(includeInactive);
            return found.Length > 0 ? found[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }

        public void GetComponentsInChildren<T>(List<T> results)
        {
            GetComponentsInChildren(false, results);
        }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            Collect(this, includeInactive, results);
        }

        private static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !go.activeInHierarchy)
            {
                return;
            }
            foreach (Component c in go.components)
            {
                if (c is T t)
                {
                    list.Add(t);
                }
            }
            foreach (Transform child in go.transform.children)
            {
                Collect(child.gameObject, includeInactive, list);
            }
        }

        public T GetComponentInParent<T>()
        {
            T[] found = GetComponentsInParent<T>();
            return found.Length > 0 ? found[0] : default(T);
        }

        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            List<T> list = new List<T>();
            for (Transform t = transform; t != null; t = t.parent)
            {
                if (!includeInactive && !t.gameObject.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component c in t.gameObject.components)
                {
                    if (c is T v)
                    {
                        list.Add(v);
                    }
                }
            }
            return list.ToArray();
        }

        /// <summary>Calls the named method on every MonoBehaviour of this object.</summary>
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            // Receivers are called even when this object is inactive. Unity sends no message to
            // inactive objects.
            foreach (Component c in components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb.isDestroyed)
                {
                    received |= EngineLoop.Send(mb, methodName, value, true);
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            SendMessage(methodName, null, options);
        }

        public static GameObject Find(string name)
        {
            foreach (GameObject go in all)
            {
                // Only the object's own name is compared here. Unity's GameObject.Find also takes
                // a path with '/' and walks the hierarchy along it.
                if (go.activeInHierarchy && go.name == name)
                {
                    return go;
                }
            }
            return null;
        }
    }
}
