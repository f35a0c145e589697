/*
 * Base for trigger-collected powerups. When a PlayerCar that is neither exploding nor exploded
 * touches it, Pickup fires OnPickup and grants coins and repair, the object is destroyed, and a
 * score event goes to LevelScore.AddTemp. Subclasses extend Pickup and can block spawning through
 * CanSpawn.
 */
using FullInspector;
using UnityEngine;
using cydarel.Utilities;

namespace Crossing.Levels.Powerups
{
	using Crossing.Levels.Traffic;
	public abstract class Powerup : MonoBehaviour
	{
		public string Name;
		public string ScoreText;
		public int Score;
		public int Coins;
		public float Repair;
		public Vector3 EffectOffset;
        public float SpawnChance = 0.5f;

		public SafeEvent<Powerup> OnPickup = new SafeEvent<Powerup>();

		void OnTriggerEnter(Collider collider)
		{
			var car = collider.GetComponentInParent<PlayerCar>();
			if (car && !car.Exploded && !car.Exploding)
			{
				this.Pickup(car);
				Destroy(this.gameObject);
	
				// Destroy takes effect after this frame, so the position is still readable here.
				var ev = new ScoreEvent(this.transform.position, this.Score, this.ScoreText);

				LevelScore.Instance.AddTemp(ev, false);
			}
		}

		public virtual void Pickup(PlayerCar car)
		{
			this.OnPickup.Invoke(this);
			if (LevelScore.Instance) 
			{
				LevelScore.Instance.AddCoin(this.Coins);
			}
			PlayerCar.Instance.Repair(this.Repair);
		}

		public virtual bool CanSpawn()
		{
			return true;
		}
	}
}
