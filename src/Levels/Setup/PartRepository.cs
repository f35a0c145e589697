/*
 * Inspector-filled lists of player cars, traffic cars and car attachments, published through a
 * static Instance. Each Awake overwrites Instance, so the last repository to awaken is the one
 * others read.
 */
using FullInspector;
using Crossing.Levels.Traffic;
using System.Collections.Generic;
using Crossing.Levels.Traffic.Attachments;

namespace Crossing.Levels.Setup
{
	public class PartRepository : BaseBehavior
	{
		public static PartRepository Instance;

		public List<PlayerCar> PlayerCars = new List<PlayerCar>();
		public List<TrafficCar> TrafficCars = new List<TrafficCar>();
		public List<Attachment> CarAttachments = new List<Attachment>();

		protected override void Awake()
		{
			base.Awake();
			Instance = this;
		}
	}
}
