/*
 * On each module spawn, enables its placeholders in the enclosing InfiniteLevelModule only when
 * the police wanted star level equals WantedStarRequirement, and disables them otherwise.
 */
using FullInspector;
using UnityEngine;
using System.Collections.Generic;

namespace Crossing.Levels.Props
{
	using Crossing.Levels.Generators;
	using Crossing.Levels.Generators.Placeholders;
	using Crossing.Levels.Traffic;

	public class Roadblock : MonoBehaviour
	{
		public int WantedStarRequirement;

		InfiniteLevelModule module;
		List<InModulePlaceholder> placeholders;

		void Awake()
		{
			this.module = this.GetComponentInParent<InfiniteLevelModule>();
			if (!this.module) 
			{
				// Outside a module there is nothing to toggle, so the roadblock removes itself.
				Destroy(this.gameObject);
				return;
			}
			this.module.OnSpawn.AddListener(this.OnSpawn, true);
			this.placeholders = new List<InModulePlaceholder>();
			this.placeholders.AddRange
			(
					this.module.Placeholders.FindAll(p => p.Parent == this.transform)
				);
		}

		private void OnSpawn(InfiniteLevelModule module)
		{
			// The match is exact: requirement 2 is off at star 3, and without a PoliceController
			// it is off.
			var active = PoliceController.Instance && PoliceController.Instance.GetCurrentStar() == this.WantedStarRequirement;
			this.placeholders.ForEach(p => p.Enabled = active);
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
