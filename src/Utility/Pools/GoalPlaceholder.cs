/*
 * Two placeholders that create goal objects by name from PoolManager's prefab lists, copying their
 * own transform and parent onto the new instance. GoalPlaceholder spawns only while Enabled is set
 * and no instance exists yet, and ResetState turns Enabled off again. GoalSpawnPlaceholder spawns
 * on every call. Both clear the base class's Despawns flag, one in Awake and one in Start, and
 * both destroy themselves after logging an error when no prefab matches their Name.
 */
using Crossing.Levels.Goals;

namespace Crossing.Utility.Pools
{
    /// <summary>
    /// Places a goal when requested by the PoolManager.
    /// </summary>
    public class GoalPlaceholder : PooledObjectPlaceholder
    {
        public bool Enabled;

        protected override void Awake()
        {
            base.Awake();
            Despawns = false;
        }

        /// <summary>
        /// Returns null when there is no PoolManager or no prefab name matches; Spawn does its own
        /// lookup instead of using this property.
        /// </summary>
        public GoalStep Prefab
        {
            get
            {
                if (!PoolManager.Instance)
                {
                    return null;
                }
                return PoolManager.Instance.GoalPrefabs.Find(p => p.Name == Name);
            }
        }

        public override void Spawn()
        {
            // Skipping when Instance already exists means repeated Spawn calls create at most one
            // goal.
            if (Instance || this == null || !Enabled)
            {
                return;
            }
            GoalStep prefab = PoolManager.Instance.GoalPrefabs.Find(p => p.Name == Name);
            if (!prefab)
            {
                UnityEngine.Debug.LogError("Can't find goal with name " + Name + " in pool.", PoolManager.Instance);
                UnityEngine.Object.Destroy(gameObject);
                return;
            }
            Instance = UnityEngine.Object.Instantiate(prefab.gameObject);
            Instance.name = prefab.name;
            Instance.transform.position = transform.position;
            Instance.transform.rotation = transform.rotation;
            Instance.transform.localScale = transform.localScale;
            Instance.transform.parent = transform.parent;
        }

        public override void Despawn()
        {
            if (this == null || Instance == null)
            {
                return;
            }
            UnityEngine.Object.Destroy(Instance);
        }

        public override void ResetState()
        {
            base.ResetState();
            // Enabled is cleared after the base reset, so a reused placeholder needs Enabled set
            // again before it spawns.
            Enabled = false;
        }
    }

    public class GoalSpawnPlaceholder : PooledObjectPlaceholder
    {
        private void Start()
        {
            Despawns = false;
        }

        public override void Spawn()
        {
            if (this == null)
            {
                return;
            }
            GoalSpawn prefab = PoolManager.Instance.GoalSpawnPrefabs.Find(p => p.Name == Name);
            if (!prefab)
            {
                UnityEngine.Debug.LogError("Can't find goal spawn with name " + Name + " in pool.", PoolManager.Instance);
                UnityEngine.Object.Destroy(gameObject);
                return;
            }
            Instance = UnityEngine.Object.Instantiate(prefab.gameObject);
            Instance.name = prefab.name;
            Instance.transform.position = transform.position;
            Instance.transform.rotation = transform.rotation;
            Instance.transform.localScale = transform.localScale;
            Instance.transform.parent = transform.parent;
        }

        public override void Despawn()
        {
            if (this == null || Instance == null)
            {
                return;
            }
            UnityEngine.Object.Destroy(Instance);
        }
    }
}
