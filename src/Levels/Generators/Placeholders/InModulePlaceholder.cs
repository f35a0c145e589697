/*
 * Records an object's pose relative to its module, so an instance of Prefab can later be recreated
 * at that spot wherever the module is. Spawn checks Enabled and SpawnChance and then calls Setup.
 * Setup instantiates the prefab, maps the stored pose back to world space and parents the instance
 * under LevelGenerator's PlaceholderParent. Despawn destroys that instance, and Reset also clears
 * Spawned. Subclasses assign Prefab in their constructors.
 */
using Crossing.Utility.Pools;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Crossing.Levels.Generators.Placeholders
{
    [System.Serializable]
    public abstract class InModulePlaceholder
    {
        public bool Enabled = true;

        [Header("Setup")] 
        public string Name;
        public bool Spawned;
        public bool Despawns = true;
        public float SpawnChance = 1f;
        public GameObject Prefab;

        [Header("Transform")]
        public Vector3 Position;
        public Quaternion Rotation;
        public Vector3 LocalScale;
        public Transform Parent;

        protected GameObject instance;
        
        [HideInInspector] public InfiniteLevelModule module;

        protected PoolManager poolManager;
        
        public InModulePlaceholder(string name, InfiniteLevelModule module, Transform transform)
        {
            this.module = module;

            Name = name;

            // Position is stored in module space; Setup applies TransformPoint, so the instance
            // follows a moved or rotated module.
            Position = module.transform.InverseTransformPoint(transform.position);
            // Rotation is stored relative to the module. Setup multiplies the module rotation back
            // in, which gives the original world rotation when the module has not moved.
            Rotation = Quaternion.Inverse(module.transform.rotation) * transform.rotation;
            // Scale is copied as is and is not made relative to the module.
            LocalScale = transform.localScale;

            Parent = transform.parent;

            poolManager = PoolManager.Instance;
            // With Enabled false, Spawn and Despawn do nothing. Subclass constructor bodies still
            // run after this return.
            if (!poolManager)
            {
                Debug.LogError("Can't find pool manager.");
                Enabled = false;
                return;
            }
        }

        public virtual void Reset()
        {
            Spawned = false;
            Object.Destroy(instance);
        }

        public virtual void Spawn()
        {
            if (!Enabled)
            {
                return;
            }

            // Random.value lies in 0..1, so a SpawnChance of 1 always spawns and 0.25 spawns about
            // one time in four.
            if (Random.value > SpawnChance)
            {
                return;
            }

            Setup();
        }

        public virtual void Setup()
        {
            instance = Object.Instantiate(Prefab);
            instance.name = Prefab.name;
            instance.transform.position = module.transform.TransformPoint(Position);
            instance.transform.rotation = module.transform.rotation * Rotation;
            instance.transform.localScale = LocalScale;
            // Assigning the parent after placement keeps the world pose that was just set.
            instance.transform.parent = LevelGenerator.Instance.PlaceholderParent;
        }

        public virtual void Despawn()
        {
            // The instance is null if Spawn was skipped by chance or Setup never ran.
            if (!Enabled || instance == null)
            {
                return;
            }
            Object.Destroy(instance);
        }
    }
}
