/*
 * On each spawn of the enclosing InfiniteLevelModule, disables the placeholders of every listed
 * RoadEvent. Then, with probability ChanceToSpawn, it re-enables those of one event chosen at
 * random.
 */
using FullInspector;
using UnityEngine;
using System.Collections.Generic;

namespace Crossing.Levels.Props
{
	using Crossing.Levels.Generators;
	using Crossing.Levels.Generators.Placeholders;

	public class RoadEvents : MonoBehaviour
	{
		public RoadEvent[] Events = new RoadEvent[0];
		public float ChanceToSpawn;

		InfiniteLevelModule module;
		List<InModulePlaceholder> placeholders;

		void Awake()
		{
			this.module = this.GetComponentInParent<InfiniteLevelModule>();
			if (this.module) 
			{
				this.module.OnSpawn.AddListener(this.OnSpawn, true);
			}
		}

		private void OnSpawn(InfiniteLevelModule module)
		{
			if (this.Events == null || this.Events.Length <= 0) return;
			foreach(var eventToDisable in this.Events) 
			{
				if (!eventToDisable) continue;
				// Only placeholders whose Parent is exactly the event's transform are matched.
				var placeholdersOfEvent = module.Placeholders.FindAll(p => p.Parent == eventToDisable.transform);
				foreach(var placeholder in placeholdersOfEvent) 
				{
					placeholder.Enabled = false;
				}
			}
			// Random.value lies in 0 to 1: ChanceToSpawn 0.3 goes on for values up to 0.3, and 1
			// or more always goes on.
			if (UnityEngine.Random.value > this.ChanceToSpawn) return;
			var eventToSpawn = this.Events[UnityEngine.Random.Range(0, this.Events.Length)];
			// A null entry drawn here means no event for this spawn.
			if (!eventToSpawn) return;
			var placeholdersOfEventToSpawn = module.Placeholders.FindAll(p => p.Parent == eventToSpawn.transform);
			foreach(var placeholder in placeholdersOfEventToSpawn) 
			{
				placeholder.Enabled = true;
			}
		}

		void OnDestroy()
		{
			if (this.module) 
			{
				this.module.OnSpawn.RemoveListener(this.OnSpawn);
			}
		}
	}
}
