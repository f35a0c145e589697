// Stand-in for Unity's UnityEngine.Object: names, instance ids, deferred Destroy, the "fake null" of
// destroyed objects, DontDestroyOnLoad, Instantiate (a deep clone of a hierarchy) and FindObjectsOfType.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    [Flags]
    public enum HideFlags
    {
        HideInHierarchy = 1,
        HideAndDontSave = 61
    }

    public class Object
    {
        private static int nextInstanceId = 1;
        private readonly int instanceId;
        private string objectName = string.Empty;
        internal bool isDestroyed;
        internal bool destroyScheduled;

        public HideFlags hideFlags;

        public Object()
        {
            instanceId = nextInstanceId++;
        }

        /// <summary>A component shares its GameObject's name.</summary>
        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        public int GetInstanceID()
        {
            return instanceId;
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public override bool Equals(object other)
        {
            Object o = other as Object;
            if (other != null && ReferenceEquals(o, null))
            {
                return false;
            }
            return this == o;
        }

        public override int GetHashCode()
        {
            return instanceId;
        }

        private static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.isDestroyed;
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        /// <summary>Two objects are equal when they are the same; a destroyed one also equals null.</summary>
        public static bool operator ==(Object a, Object b)
        {
            bool an = ReferenceEquals(a, null);
            bool bn = ReferenceEquals(b, null);
            if (an || bn)
            {
                return (an || a.isDestroyed) && (bn || b.isDestroyed);
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        /// <summary>Destroys the object at the end of the frame, or after t seconds of scaled time.</summary>
        public static void Destroy(Object obj, float t = 0f)
        {
            if (IsNull(obj))
            {
                return;
            }
            EngineLoop.ScheduleDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (IsNull(obj))
            {
                return;
            }
            EngineLoop.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if (go == null && target is Component c)
            {
                go = c.gameObject;
            }
            if (go != null)
            {
                // For a child object, its root is moved here. Unity only logs a warning for a
                // GameObject that is not a root, and leaves it where it is.
                go.transform.root.gameObject.MoveToScene(SceneManagement.SceneManager.DontDestroyScene);
            }
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Cloner.Instantiate(original, null, false, null, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Cloner.Instantiate(original, parent, false, null, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Cloner.Instantiate(original, null, true, position, rotation);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)Cloner.Instantiate(original, parent, true, position, rotation);
        }

        /// <summary>Objects of the type on active GameObjects of the loaded scenes.</summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> found = new List<Object>();
            // Only GameObjects and their components are searched here. Unity's search also returns
            // other loaded objects, such as ScriptableObject instances.
            foreach (GameObject go in GameObject.AllObjects())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    found.Add(go);
                }
                foreach (Component c in go.components)
                {
                    if (!c.isDestroyed && type.IsInstanceOfType(c))
                    {
                        found.Add(c);
                    }
                }
            }
            return found.ToArray();
        }

        public static Object FindObjectOfType(Type type)
        {
            return FindObjectsOfType(type).FirstOrDefault();
        }

        /// <summary>A shallow copy with a new instance id (used by Instantiate for assets).</summary>
        internal Object CloneShallow()
        {
            Object copy = (Object)MemberwiseClone();
            typeof(Object).GetField("instanceId", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .SetValue(copy, nextInstanceId++);
            copy.isDestroyed = false;
            copy.destroyScheduled = false;
            return copy;
        }

        /// <summary>Called once when the object is destroyed for good.</summary>
        internal virtual void OnObjectDestroyed()
        {
        }
    }
}
