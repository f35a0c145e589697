/*
 * Builds an endless track by chaining pooled module prefabs end to end. Each LateUpdate it keeps
 * SpawnAhead modules ahead of the one the player entered last, removes modules from
 * DespawnModulesBehind back, and disables zones in older modules. Modules are chosen from the
 * current InfiniteLevelPart. When that part reports Finished, it is reset and the next part takes
 * over; after the last part, play returns to the last RepeatAnchor part. Zones in each module
 * report player entry back to this class, which moves PlayerModuleIndex forward, and OnSpawn and
 * OnDespawn announce each module.
 */
using System.Collections.Generic;
using UnityEngine;
using FullInspector;
using cydarel.Utilities;
using Crossing.Levels.Traffic;
using Crossing.Utility.Pools;

namespace Crossing.Levels.Generators
{
	public class InfiniteLevelGenerator : LevelGenerator
	{
		public static InfiniteLevelGenerator InfiniteInstance;

		[InspectorCategory("Setup")]
		public int SpawnAhead;
		[InspectorCategory("Setup")]
		public int DespawnModulesBehind;
		[InspectorCategory("Setup")]
		public int DespawnZonesBehind;
		[InspectorCategory("Setup")]
		public List<InfiniteLevelPart> Parts = new List<InfiniteLevelPart>();

		private int currentPartIndex;
		/// <summary>
		/// Running index of the furthest module the player has entered; it only grows, because the
		/// zone callbacks set it through Mathf.Max.
		/// </summary>
		public int PlayerModuleIndex;
		[InspectorCategory("Debug")]
		public InfiniteLevelModule PlayerModule;
		[InspectorCategory("Debug")]
		public float PlayerProgress;
		[InspectorCategory("Debug")]
		public List<InfiniteLevelModule> SpawnedModules = new List<InfiniteLevelModule>();
		public SafeEvent<InfiniteLevelModule> OnSpawn = new SafeEvent<InfiniteLevelModule>();
		public SafeEvent<InfiniteLevelModule> OnDespawn = new SafeEvent<InfiniteLevelModule>();

		/// <summary>
		/// Index the next spawned module will get. The tail counts the modules despawned so far, so
		/// SpawnedModules[0].Index always equals the tail.
		/// </summary>
		private int spawnedModuleHead;
		private int spawnedModulesTail;

		protected override void Awake()
		{
			base.Awake();

			LevelGenerator.Instance = this;
			InfiniteInstance = this;

			if (!ModuleParent)
			{
				ModuleParent = transform;
			}
			for (int i = 0; i < ModuleParent.childCount; i++)
			{
				Destroy(ModuleParent.GetChild(i).gameObject);
			}
			System.GC.Collect();

			if (LevelParent.Instance)
			{
				LevelParent.Instance.OnLoadLevel.AddListener(OnLevelLoad, true);
			}
		}
		private void Start()
		{
			for (int i = 0; i < PlaceholderParent.childCount; i++)
			{
				Destroy(PlaceholderParent.GetChild(i).gameObject);
			}
		}

		private void OnLevelLoad(Level level)
		{
			// Each level load restarts the part order and initializes every part again.
			currentPartIndex = 0;
			foreach (InfiniteLevelPart part in Parts)
			{
				part.Initialize();
			}
		}
		private void LateUpdate()
		{
			if ((!LevelParent.Instance) || (!LevelParent.Instance.LoadedLevel))
			{
				return;
			}

			if (PlayerModule)
			{
				PlayerProgress = PlayerModule.Index;
				if (PlayerCar.Instance && PlayerModule.ProgressSpline)
				{
					Vector3 localPoint = PlayerModule.ProgressSpline.transform.InverseTransformPoint(PlayerCar.Instance.transform.position);
					PlayerProgress += PlayerModule.ProgressSpline.GetNearestPointTF(localPoint, 0);
				}
			}

			// At most one spawn and one despawn happen per frame, so the look-ahead fills over
			// several frames. With the player at 5 and SpawnAhead 3, spawning continues until
			// modules up to Index 7 exist.
			if (spawnedModuleHead < PlayerModuleIndex + SpawnAhead)
			{
				Spawn();
				// DespawnZone runs only on frames that spawn a module.
				DespawnZone();
			}
			// With the player at 5 and DespawnModulesBehind 2, modules below Index 3 are removed,
			// one per frame.
			if (spawnedModulesTail < (PlayerModuleIndex - DespawnModulesBehind))
			{
				Despawn();
			}
			// Parts must not be empty, or this index lookup throws.
			InfiniteLevelPart part = Parts[currentPartIndex];
			if (part.Finished)
			{
				part.Reset();
				currentPartIndex++;

				if (currentPartIndex >= Parts.Count)
				{
					// For parts A, B (anchor) and C, once C finishes the index becomes 1, so B and
					// C repeat. With no anchor, FindLastIndex returns -1 and the check below wraps
					// to 0.
					currentPartIndex = Parts.FindLastIndex(p => p.RepeatAnchor);
				}
				if (currentPartIndex < 0)
				{
					currentPartIndex = 0;
				}
			}
		}
		private void Spawn()
		{
			InfiniteLevelModule lastModule = null;
			if (SpawnedModules.Count > 0)
			{
				lastModule = SpawnedModules[SpawnedModules.Count - 1];
			}

			InfiniteLevelPart part = Parts[currentPartIndex];
			InfiniteLevelModule newModulePrefab = part.Choose();

			Vector3 lastEndPosition = Vector3.zero;
			// The first module is placed at the origin, facing forward.
			Quaternion lastEndRotation = Quaternion.LookRotation(Vector3.forward);
			if (SpawnedModules.Count > 0)
			{
				lastEndPosition = lastModule.EndMarker.position;
				lastEndRotation = lastModule.EndMarker.rotation;
			}

			Vector3 modulePosition = newModulePrefab.transform.position;
			Quaternion moduleRotation = newModulePrefab.transform.rotation;

			// With a zero start offset and identity rotation, the translation equals the previous
			// EndMarker position and the rotation equals its rotation. The new module's origin
			// therefore sits on the previous module's end.
			Vector3 newStartPosition = Vector3.zero;
			Quaternion newStartInversion = Quaternion.identity;

			Vector3 translation = lastEndPosition - newStartPosition;
			Quaternion rotation = Quaternion.Inverse(newStartInversion);
			Quaternion finalRotation = lastEndRotation * rotation;

			GameObject spawn = InfiniteModulePoolManager.Instance.Spawn(newModulePrefab, translation, finalRotation);
			spawn.name = newModulePrefab.name;
			spawn.transform.SetParent(ModuleParent, true);

			// Revert the transform modifications made to the prefab
			newModulePrefab.transform.position = modulePosition;
			newModulePrefab.transform.rotation = moduleRotation;

			InfiniteLevelModule spawnedModule = spawn.GetComponentInChildren<InfiniteLevelModule>();
			// Records which prefab this instance came from.
			spawnedModule.Prefab = newModulePrefab.gameObject;

			SpawnedModules.Add(spawnedModule);
			// Index is taken from the head before the head is incremented at the end, so modules
			// are numbered 0,1,2,...
			spawnedModule.Index = spawnedModuleHead;
			
			foreach (Zones.ModuleZone moduleZone in spawnedModule.GetComponentsInChildren<Zones.ModuleZone>())
			{
				// Clearing first leaves only this listener, so an instance handed back by the pool
				// keeps no callback from an earlier Spawn.
				moduleZone.OnPlayerEnter.ClearDelegate();
				void onPlayerEnter()
				{
					// Re-entering an older module makes it PlayerModule, but Max keeps
					// PlayerModuleIndex from going back.
					PlayerModuleIndex = Mathf.Max(PlayerModuleIndex, spawnedModule.Index);
					PlayerModule = spawnedModule;
				}
				moduleZone.OnPlayerEnter.AddListener(onPlayerEnter);
			}

			foreach (LevelZone levelZone in spawnedModule.GetComponentsInChildren<LevelZone>())
			{
				// Zones are switched back on because DespawnZone turns them off in older modules.
				levelZone.enabled = true;
			}
			foreach (Utility.Pools.PooledObjectPlaceholder pooledObjectPlaceholder in spawnedModule.GetComponentsInChildren<Utility.Pools.PooledObjectPlaceholder>())
			{
				pooledObjectPlaceholder.ResetState();
			}
			if (TrafficParent)
			{
				foreach (Levels.Traffic.TrafficCar trafficCar in spawnedModule.GetComponentsInChildren<Levels.Traffic.TrafficCar>())
				{
					// Parked cars stay inside the module; other traffic cars move under
					// TrafficParent and keep their world position.
					if (trafficCar is Levels.Traffic.ParkedCar)
					{
						continue;
					}
					trafficCar.transform.SetParent(TrafficParent, true);
				}
				foreach (Traffic.TrafficSpawner trafficSpawner in spawnedModule.GetComponentsInChildren<Traffic.TrafficSpawner>())
				{
					trafficSpawner.Parent = TrafficParent;
				}
			}
			if (PoliceParent)
			{
				foreach (Levels.Traffic.PoliceCar policeCar in spawnedModule.GetComponentsInChildren<Levels.Traffic.PoliceCar>())
				{
					policeCar.transform.SetParent(PoliceParent, true);
				}
				foreach (Traffic.PoliceSpawner policeSpawner in spawnedModule.GetComponentsInChildren<Traffic.PoliceSpawner>())
				{
					policeSpawner.Parent = PoliceParent;
				}
			}

			spawnedModuleHead++;
			OnSpawn.Invoke(spawnedModule);
		}
		private void Despawn()
		{
			if (SpawnedModules.Count <= 0)
			{
				return;
			}

			InfiniteLevelModule spawnedModule = SpawnedModules[0];
			SpawnedModules.RemoveAt(0);
			OnDespawn.Invoke(spawnedModule);
			InfiniteModulePoolManager.Instance.Despawn(spawnedModule);
			spawnedModulesTail++;
		}
		private void DespawnZone()
		{
			// FindIndex returns a list position, not a module Index. With tail 2 and the player at
			// Index 6, the position is 4, so DespawnZonesBehind 1 disables position 2, which is
			// Index 4. If the player module is not found, -1 returns early.
			int playerModuleIndex = SpawnedModules.FindIndex(m =>  m.Index == PlayerModuleIndex);
			if (playerModuleIndex <= DespawnZonesBehind)
			{
				return;
			}

			// One module is handled per call; since there is one call per spawn, the disabled
			// region moves back a module at a time.
			int moduleIndex = playerModuleIndex - DespawnZonesBehind - 1;
			InfiniteLevelModule module = SpawnedModules[moduleIndex];
			foreach (LevelZone levelZone in module.GetComponentsInChildren<LevelZone>())
			{
				levelZone.enabled = false;
			}
		}

		private void OnDestroy()
		{
			if (InfiniteInstance == this)
			{
				InfiniteInstance = null;
			}
			// Removes the load listener added in Awake.
			if (LevelParent.Instance)
			{
				LevelParent.Instance.OnLoadLevel.RemoveListener(OnLevelLoad);
			}
		}
	}
}
