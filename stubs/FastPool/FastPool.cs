// Stand-in for the FastPool asset's FastPool: a pool of instances of one prefab. FastDestroy
// deactivates an instance and keeps it (up to Capacity); FastInstantiate reactivates a kept one,
// or instantiates a new one, and notifies the instance as NotificationType says.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// How pooled instances hear about being taken from or returned to the pool.
/// </summary>
public enum PoolItemNotificationType
{
    /// <summary>Not notified.</summary>
    None,
    /// <summary>OnFastInstantiate/OnFastDestroy on every IFastPoolItem of the instance and its children.</summary>
    Interface,
    /// <summary>gameObject.SendMessage("OnFastInstantiate"/"OnFastDestroy") to the instance.</summary>
    SendMessage
}

[Serializable]
public class FastPool
{
    /// <summary>
    /// The prefab the pool makes instances of.
    /// </summary>
    public GameObject SourcePrefab;

    /// <summary>
    /// Instances made by Init before any are asked for.
    /// </summary>
    public int PreloadCount;

    /// <summary>
    /// Most instances kept for reuse; 0 keeps any number. Extra returned instances are destroyed.
    /// </summary>
    public int Capacity;

    public PoolItemNotificationType NotificationType = PoolItemNotificationType.None;

    [NonSerialized]
    private Transform rootTransform;

    [NonSerialized]
    private Stack<GameObject> cache;

    public FastPool()
    {
    }

    public FastPool(GameObject prefab, Transform rootTransform = null, bool warmOnLoad = true, int preloadCount = 0, int capacity = 0)
    {
        SourcePrefab = prefab;
        this.rootTransform = rootTransform;
        PreloadCount = preloadCount;
        Capacity = capacity;
    }

    /// <summary>
    /// The pool's id: the prefab's instance id.
    /// </summary>
    public int ID
    {
        get { return SourcePrefab != null ? SourcePrefab.GetInstanceID() : 0; }
    }

    private Stack<GameObject> Cache
    {
        get { return cache ?? (cache = new Stack<GameObject>()); }
    }

    /// <summary>
    /// Sets the transform kept instances are parented to and preloads PreloadCount instances.
    /// </summary>
    public void Init(Transform rootTransform)
    {
        this.rootTransform = rootTransform;
        while (Cache.Count < PreloadCount && (Capacity <= 0 || Cache.Count < Capacity))
        {
            GameObject instance = UnityEngine.Object.Instantiate(SourcePrefab);
            instance.name = SourcePrefab.name;
            instance.SetActive(false);
            instance.transform.SetParent(this.rootTransform, false);
            Cache.Push(instance);
        }
    }

    /// <summary>
    /// A pooled or new instance, active, at the prefab's own position under parent.
    /// </summary>
    public GameObject FastInstantiate(Transform parent = null)
    {
        return FastInstantiate(SourcePrefab.transform.position, SourcePrefab.transform.rotation, parent);
    }

    /// <summary>
    /// A pooled or new instance, active, at the given world position and rotation under parent.
    /// </summary>
    public GameObject FastInstantiate(Vector3 position, Quaternion rotation, Transform parent = null)
    {
        GameObject instance = null;
        while (instance == null && Cache.Count > 0)
        {
            // Instances destroyed behind the pool's back are skipped.
            instance = Cache.Pop();
        }

        if (instance == null)
        {
            instance = UnityEngine.Object.Instantiate(SourcePrefab, position, rotation);
            instance.name = SourcePrefab.name;
            if (parent != null)
            {
                instance.transform.SetParent(parent, true);
            }
        }
        else
        {
            instance.transform.SetParent(parent, false);
            instance.transform.position = position;
            instance.transform.rotation = rotation;
            instance.SetActive(true);
        }

        Notify(instance, "OnFastInstantiate");
        return instance;
    }

    /// <summary>
    /// Returns the instance to the pool: notified, deactivated and parented to the root; destroyed
    /// instead when the pool is full.
    /// </summary>
    public void FastDestroy(GameObject sceneObject)
    {
        if (sceneObject == null)
        {
            return;
        }
        Notify(sceneObject, "OnFastDestroy");
        if (Capacity > 0 && Cache.Count >= Capacity)
        {
            UnityEngine.Object.Destroy(sceneObject);
            return;
        }
        sceneObject.SetActive(false);
        sceneObject.transform.SetParent(rootTransform, false);
        if (!Cache.Contains(sceneObject))
        {
            Cache.Push(sceneObject);
        }
    }

    /// <summary>
    /// Returns the component's GameObject to the pool.
    /// </summary>
    public void FastDestroy<T>(T sceneObject) where T : Component
    {
        if (sceneObject != null)
        {
            FastDestroy(sceneObject.gameObject);
        }
    }

    /// <summary>
    /// Destroys every kept instance.
    /// </summary>
    public void ClearCache()
    {
        while (Cache.Count > 0)
        {
            GameObject instance = Cache.Pop();
            if (instance != null)
            {
                UnityEngine.Object.Destroy(instance);
            }
        }
    }

    private void Notify(GameObject instance, string message)
    {
        switch (NotificationType)
        {
            case PoolItemNotificationType.Interface:
                foreach (IFastPoolItem item in instance.GetComponentsInChildren<IFastPoolItem>(true))
                {
                    if (message == "OnFastInstantiate")
                    {
                        item.OnFastInstantiate();
                    }
                    else
                    {
                        item.OnFastDestroy();
                    }
                }
                break;
            case PoolItemNotificationType.SendMessage:
                instance.SendMessage(message, SendMessageOptions.DontRequireReceiver);
                break;
        }
    }
}
