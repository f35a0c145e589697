/*
 * Prop that pays Coins and shows a coin effect each time the player car hits it, as long as its
 * score actor exists and is not broken.
 */
using Crossing.Effects;
using Crossing.Levels.Traffic;
using FullInspector;
using UnityEngine;

namespace Crossing.Levels.Props
{
	using Crossing.Levels.Generators;
	using Crossing.Levels.Generators.Placeholders;

	public class ATM : Prop
	{
		[Header("ATM")]
		public int Coins;
		public Vector3 CoinOffset;

		public override void OnCollisionEnter(Collision collision)
		{
			base.OnCollisionEnter(collision);

			var car = collision.gameObject.GetComponentInParent<PlayerCar>();
			if (!car || !this.scoreActor || this.scoreActor.Broken) return;

			LevelScore.Instance.AddCoin(this.Coins);
			// CoinOffset is in this object's local space.
			EffectsFactory.SpawnPickupCoin(this.transform.TransformPoint(this.CoinOffset), new Quaternion());
		}
	}
}
