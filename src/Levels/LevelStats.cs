/*
 * Gathers per-level statistics: play time and distance driven while the game screen is showing,
 * plus lists of objects killed, damaged, broken or completed. Each Add method stores an object's
 * Unity instance ID once, so repeat reports of the same object are ignored. Found collectables are
 * different: they are read from LocalStore when a level loads, and written back and saved on each
 * find. The debug button empties them again.
 */
using Crossing.Levels.Goals;
using Crossing.Levels.Pedestrians;
using Crossing.Levels.Props;
using Crossing.Levels.Traffic;
using Crossing.Services;
using FullInspector;
using System.Collections.Generic;
using UnityEngine;

namespace Crossing.Levels
{
	public class LevelStats : BaseBehavior
	{

		public static LevelStats	Instance;
	
		[InspectorCategory("Debug")]
		public float	Runtime = 0f;
		[InspectorCategory("Debug")]
		public float	Distance = 0f;
		[InspectorCategory("Debug")]
		public List<int>	PedestriansKilled = new List<int>();
		[InspectorCategory("Debug")]
		public List<int>	CarsDamaged = new List<int>();
		[InspectorCategory("Debug")]
		public List<int>	CarsExploded = new List<int>();
		[InspectorCategory("Debug")]
		public List<int>	GoalsCompleted = new List<int>();
		[InspectorCategory("Debug")]
		public List<int>	PropsDamaged = new List<int>();
		[InspectorCategory("Debug")]
		public List<int>	PropsBroken = new List<int>();
		[InspectorCategory("Debug")]
		public List<string>	CollectablesFound = new List<string>();

		//----------

		protected override void Awake()
		{
			base.Awake();

			Instance = this;

			// If LevelParent has not woken yet, no listener is added and CollectablesFound keeps
			// its empty initial list.
			if(LevelParent.Instance)
				LevelParent.Instance.OnLoadLevel.AddListener(OnLevelLoad, true);
		}

		private void Start()
		{
		}

		//----------

		private void OnLevelLoad(Level level)
		{
			CollectablesFound = LocalStore.GetLevel<List<string>>("collectables", null);
			// A null result becomes an empty list so later Contains and Add calls have something
			// to work on.
			if(CollectablesFound == null)
				CollectablesFound = new List<string>();
			foreach(string collectable in CollectablesFound)
				Debug.Log(collectable);
		}

		public void AddPedestrianKilled(Pedestrian pedestrian)
		{
			// Instance IDs differ between live objects, so the list counts distinct pedestrians,
			// not hits.
			int	id = pedestrian.GetInstanceID();

			if(!PedestriansKilled.Contains(id))
				PedestriansKilled.Add(id);
		}

		public void AddCarDamaged(Car car)
		{
			int	id = car.GetInstanceID();

			if(!CarsDamaged.Contains(id))
				CarsDamaged.Add(id);
		}

		public void AddCarExploded(Car car)
		{
			int	id = car.GetInstanceID();

			if(!CarsExploded.Contains(id))
				CarsExploded.Add(id);
		}

		public void AddGoalCompleted(GoalStep goal)
		{
			int	id = goal.GetInstanceID();

			if(!GoalsCompleted.Contains(id))
				GoalsCompleted.Add(id);
		}

		public void AddPropsDamaged(Prop prop)
		{
			int	id = prop.GetInstanceID();

			if(!PropsDamaged.Contains(id))
				PropsDamaged.Add(id);
		}

		public void AddPropsBroken(Prop prop)
		{
			int	id = prop.GetInstanceID();

			if(!PropsBroken.Contains(id))
				PropsBroken.Add(id);
		}

		public void AddCollectable(string collectibleId)
		{
			if(!CollectablesFound.Contains(collectibleId))
				CollectablesFound.Add(collectibleId);

			// Writes and saves the list on every call, even when the ID was already present.
			LocalStore.SetLevel<List<string>>("collectables", CollectablesFound);
			LocalStore.Save();
		}

		//----------

		private void Update()
		{
			if(Crossing.Interface.GameMenu.Instance.CurrentScreen is Crossing.Interface.GameScreen)
			{
				Runtime += Time.deltaTime;
				if(PlayerCar.Instance)
					Distance += PlayerCar.Instance.CarController.speed * Time.deltaTime;
			}
		}

		private void OnDestroy()
		{
			// Flushes any pending store changes as the object goes away.
			LocalStore.Save();
			if(LevelParent.Instance)
				LevelParent.Instance.OnLoadLevel.RemoveListener(OnLevelLoad);
			Instance = null;
		}

		/// <summary>
		/// Inspector button that empties the found list and saves it, so collectables can be found
		/// again.
		/// </summary>
		[InspectorCategory("Debug")]
		[InspectorButton]
		private void ClearCollectibles()
		{
			CollectablesFound.Clear();
			LocalStore.SetLevel<List<string>>("collectables", CollectablesFound);
			LocalStore.Save();
		}

	}
}
