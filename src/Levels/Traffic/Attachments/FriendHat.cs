/*
 * Hat attachment whose joint break also removes the pedestrian joint and reparents the pedestrian
 * to the hat's parent, detaching it from the hat.
 */
using UnityEngine;

namespace Crossing.Levels.Traffic.Attachments
{
	public class FriendHat : Attachment
	{
		[Header("Friend Hat")]
		public Transform Pedestrian;
		public Joint PedestrianJoint;

		public override void OnJointBreak(float force)
		{
			base.OnJointBreak(force);

			Destroy(PedestrianJoint);
			if (Pedestrian)
			{
				Pedestrian.SetParent(transform.parent);
			}
		}
	}
}
