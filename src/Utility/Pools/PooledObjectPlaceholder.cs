using UnityEngine;

namespace Crossing.Utility.Pools
{
    /// <summary>
    /// Stands in a module for an object taken from the PoolManager's prefabs by Name. Enabling
    /// it queues Spawn on the PoolManager's frame queue; disabling it queues Despawn when
    /// Despawns is set.
    /// </summary>
    public abstract class PooledObjectPlaceholder : MonoBehaviour
    {
        public string Name;
        /// <summary>
        /// Whether the spawned object goes away with the placeholder; objects that outlive their
        /// module clear it.
        /// </summary>
        public bool Despawns = true;

        /// <summary>
        /// The object spawned for this placeholder, or null.
        /// </summary>
        [HideInInspector]
        public GameObject Instance;

        protected virtual void Awake()
        {
        }

        protected virtual void OnEnable()
        {
            if (PoolManager.Instance)
            {
                PoolManager.Instance.FrameQueue.Add(Spawn);
            }
        }

        protected virtual void OnDisable()
        {
            if (!Despawns)
            {
                return;
            }
            // Without a pool manager (for example while the scene unloads) the object is
            // despawned at once.
            if (PoolManager.Instance)
            {
                PoolManager.Instance.FrameQueue.Add(Despawn);
            }
            else
            {
                Despawn();
            }
        }

        public abstract void Spawn();

        public abstract void Despawn();

        /// <summary>
        /// Called when a pooled module is used again: an object that despawns with the module
        /// and is still there goes now, and the placeholder forgets its object either way.
        /// </summary>
        public virtual void ResetState()
        {
            if (Despawns && Instance)
            {
                Despawn();
            }
            Instance = null;
        }
    }
}
