/*
 * Holds the level, player car and attachments chosen for play, reachable through a static Instance
 * set in Awake. Start fills any gap with defaults: the first registered level, the first player
 * car in PartRepository, and the repository copy of the default hat.
 */
using System.Collections.Generic;

using FullInspector;

using Crossing.Levels.Traffic;
using Crossing.Levels.Traffic.Attachments;

namespace Crossing.Levels.Setup
{
	public class LevelConfigurator : BaseBehavior
	{
		[InspectorCategory("Setup")]
		public Attachment DefaultHatPrefab;

		[InspectorCategory("Debug")]
		public LevelInfo Level;
		[InspectorCategory("Debug")]
		public PlayerCar PlayerCar;
		[InspectorCategory("Debug")]
		public Dictionary<AttachmentSlot, Attachment> Attachments = new Dictionary<AttachmentSlot, Attachment>();

		public static LevelConfigurator Instance;

		protected override void Awake()
		{
			base.Awake();
			Instance = this;
		}

		private void Start()
		{
			// A LevelInfo with an empty name counts as unset. If no levels are registered, the
			// field is left as it was.
			if (Level == null || string.IsNullOrEmpty(Level.LevelName))
			{
				if (LevelParent.Instance.Levels.Count > 0)
				{
					Level = LevelParent.Instance.Levels[0].Instance;
				}
			}

			if (PlayerCar == null && PartRepository.Instance.PlayerCars.Count > 0)
			{
				PlayerCar = PartRepository.Instance.PlayerCars[0];
			}

			if (DefaultHatPrefab && !Attachments.ContainsKey(AttachmentSlot.Hat))
			{
				// Matches the repository attachment by store item id. If none matches, Find
				// returns null and null is stored under the Hat slot.
				var instance = PartRepository.Instance.CarAttachments.Find(a => a.StoreItemId == DefaultHatPrefab.StoreItemId);
				Attachments.Add(AttachmentSlot.Hat, instance);
			}
		}

		public void Clear()
		{
			Level = null;
			PlayerCar = null;
			Attachments.Clear();
		}
	}
}
