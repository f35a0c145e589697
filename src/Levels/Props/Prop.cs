/*
 * Breakable scenery. Collisions spawn throttled hit effects and random hit sounds and are counted
 * in LevelStats. When a joint on it breaks, it spawns a random break effect, plays a break sound,
 * counts the break and breaks its ScoreEventActor. Awake caches the audio source and score actor
 * that both paths and subclasses such as ATM use.
 */
using Crossing.Effects;
using FullInspector;
using UnityEngine;

namespace Crossing.Levels.Props
{
	using Crossing.Levels.Generators;
	using Crossing.Levels.Generators.Placeholders;

	public class Prop : MonoBehaviour
	{
		[Header("Setup")]
		public string Name;
		public float DisappearTime;
		public LayerMask HitLayers;
		public bool StartSpawned;
        public bool DontBatch;

		[Header("Effects")]
		public GameObject[] BreakEffectPrefabs;
		public Vector3 BreakEffectDirection;
		public float BreakEffectDuration;
		public bool DestroyBreakEffect;
		GameObject breakEffectInstance;

		[Header("Sounds")]
		public AudioClip[] HitSounds;
		public AudioClip[] BreakSounds;
		AudioSource audio;

		private float lastAudioPlay = float.MinValue;

		private float lastHitTime = float.MinValue;
		private float firstHitTime = float.MinValue;
		private float startTime;

		private bool disappeared;
		protected ScoreEventActor scoreActor;

		protected virtual void Awake()
		{
			this.audio = this.GetComponentInChildren<AudioSource>();
			this.scoreActor = this.GetComponentInChildren<ScoreEventActor>();
			// Marks the start of the 0.5 s window in which collisions give no effect or sound.
			this.startTime = Time.time;
		}

		public virtual void OnCollisionEnter(Collision collision)
		{
			if (collision.contacts.Length <= 0) return;
			var contact = collision.contacts[0];

			// Collisions in the first 0.5 s still count in LevelStats below.
			if (Time.time - startTime > 0.5f) {
				// Set once, on the first collision from HitLayers after that window.
				if (this.firstHitTime <= 0 && this.HitLayers == (this.HitLayers | (1 << collision.gameObject.layer))) 
				{
					this.firstHitTime = Time.time;
				}

				// Hit effects are limited to one per 0.5 s; sounds are limited separately in
				// PlayAudio.
				if (Time.time-this.lastHitTime > 0.5f) 
				{
					EffectsFactory.SpawnHit(contact.point, Quaternion.LookRotation(contact.normal));
					this.lastHitTime = Time.time;
				}

				if (this.HitSounds != null && this.HitSounds.Length > 0) 
				{
					this.PlayAudio(this.HitSounds[UnityEngine.Random.Range(0, this.HitSounds.Length)]);
				}
			}

			if (LevelStats.Instance) 
			{
				LevelStats.Instance.AddPropsDamaged(this);
			}
		}

		void OnJointBreak(float force)
		{
            var rot = this.transform.rotation;
            // A zero BreakEffectDirection leaves the effect facing the prop's own rotation.
            if (this.BreakEffectDirection != Vector3.zero) {
                rot = Quaternion.LookRotation(this.BreakEffectDirection);
            }
			// The instance is kept so OnDestroy can remove it when DestroyBreakEffect is set.
			this.breakEffectInstance = EffectsFactory.SpawnRandom(this.BreakEffectPrefabs, this.transform.position, rot, this.BreakEffectDuration);
			if (this.BreakSounds != null && this.BreakSounds.Length > 0) 
			{
				this.PlayAudio(this.BreakSounds[UnityEngine.Random.Range(0, this.BreakSounds.Length)]);
			}
			if (LevelStats.Instance) 
			{
				LevelStats.Instance.AddPropsBroken(this);
			}

			if (this.scoreActor) 
			{
				this.scoreActor.Break();
			}
		}

		void PlayAudio(AudioClip clip)
		{
			// Skips clips within 0.2 s of the last one: a play at 1.0 blocks a play at 1.1 but not
			// one at 1.25.
			if (this.lastAudioPlay > Time.time-0.2f) return;
			this.lastAudioPlay = Time.time;
			if (this.audio) 
			{
				this.audio.PlayOneShot(clip);
			}
		}

		void OnDestroy()
		{
			if (this.DestroyBreakEffect && this.breakEffectInstance) 
			{
				Destroy(this.breakEffectInstance);
			}
		}
	}
}
