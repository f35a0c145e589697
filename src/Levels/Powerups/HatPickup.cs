/*
 * Swaps the player car's attachments for the listed ones, knocking off whatever occupied each
 * slot.
 */
using System.Collections.Generic;
using Crossing.Levels.Traffic;
using Crossing.Levels.Traffic.Attachments;
using FullInspector;
using UnityEngine;

namespace Crossing.Levels.Powerups
{
	public class HatPickup : Powerup
	{
		public List<Attachment> Attachments = new List<Attachment>();
		public Vector3 DetachedForceImpulse = new Vector3(0, 10, 10);

		public override void Pickup(PlayerCar car)
		{
			base.Pickup(car);
			foreach(var attachment in this.Attachments) 
			{
				var existing = car.DetachAttachment(attachment.Slot);
				if (existing) 
				{
					// Impulse is in the detached piece's local axes; the default (0,10,10) pushes
					// it along its local up and forward.
					existing.Rigidbody.AddRelativeForce(DetachedForceImpulse, ForceMode.Impulse);
				}
				car.CreateAttachment(attachment.Slot, attachment);
			}
		}
	}
}
