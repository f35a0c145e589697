using System.Collections.Generic;
using Crossing.Levels.Goals;
using Crossing.Levels.Pedestrians;
using Crossing.Levels.Powerups;
using Crossing.Levels.Props;
using Crossing.Levels.Traffic;
using FullInspector;

namespace Crossing.Utility.Pools
{
    /// <summary>
    /// Holds the prefabs that placeholders spawn, looked up by their Name, and the frame queue
    /// that spreads spawning and despawning over frames.
    /// </summary>
    public class PoolManager : BaseBehavior
    {
        public static PoolManager Instance;

        public List<Car> CarPrefabs = new List<Car>();
        public List<Pedestrian> PedestrianPrefabs = new List<Pedestrian>();
        public List<Powerup> PowerupPrefabs = new List<Powerup>();
        public List<Prop> PropPrefabs = new List<Prop>();
        public List<GoalStep> GoalPrefabs = new List<GoalStep>();
        public List<GoalSpawn> GoalSpawnPrefabs = new List<GoalSpawn>();

        /// <summary>
        /// How many queued actions run each frame.
        /// </summary>
        public int ActionsPerFrame = 5;

        public FrameQueue FrameQueue = new FrameQueue();

        protected override void Awake()
        {
            base.Awake();
            Instance = this;
        }

        private void Update()
        {
            FrameQueue.Run(ActionsPerFrame);
        }

        private void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }
    }
}
