/*
 * Scores hits and breaks caused by important actors. A qualifying collision marks this actor
 * important, records the hitter as Origin and keeps the best hit score seen. Once ScoreGraceTime
 * passes with no new scored hit, Update sends that best as one event. Break sends the break score
 * with chaos and wanted points, once.
 */
using Crossing.Levels.Generators;
using Crossing.Levels.Generators.Placeholders;
using FullInspector;
using UnityEngine;
using Crossing.Levels.Traffic;

namespace Crossing.Levels
{
	public class ScoreEventActor : MonoBehaviour
	{
		[Header("Setup")]
		public string Name;
		public bool Important;
		public int AssistScore;
		public int HitScore;
		public string HitScoreText;
		public int BreakScore;
		public string BreakScoreText;
		public float ChaosScore;
		public float ChaosBreakScore;
		public float WantedBreakScore;
		public float MinHitScoreVelocity;
		public LayerMask ScoreLayers;
		public bool Once;
		public bool BreakOnHit;

		[Header("Debug")]
		public bool Broken;
		public ScoreEventActor Origin;
		public int Hits;
		public float ScoreGraceTime = 0.1f;
		float? lastHitTime;

		int tempScore;
		string tempText;
		int tempAssistScore;
		string tempAssistText;

		void Update()
		{	
			if (!this.Broken) 
			{
				// Each scored hit resets the timer: with grace 0.1, hits at 2.00 and 2.05 report
				// once, after 2.15.
				if (this.lastHitTime != null && Time.time - this.lastHitTime.Value > this.ScoreGraceTime) 
				{
					var ev = new ScoreEvent(this.transform.position, this.tempScore, this.tempText, this.tempAssistScore, this.tempAssistText);

					LevelScore.Instance.AddTemp(ev, false);

					// The temp values stay, so a later hit must beat this best to replace it.
					this.lastHitTime = null;
				}
			}
		}

		void OnJointBreak(float force)
		{
			this.Break();
		}

		public void Break()
		{
			if (this.Broken) return;
			this.Broken = true;
			// A break scores only with Important set and an Origin, which a scored hit provides;
			// once Broken, Update sends no pending hit event.
			if (this.Important && this.Origin) 
			{
				if (this.BreakScore+this.Origin.AssistScore > this.tempScore+this.tempAssistScore) 
				{
					this.tempScore = this.BreakScore;
					this.tempText = this.BreakScoreText;
					this.tempAssistScore = this.Origin.AssistScore;
					this.tempAssistText = this.Origin.Name;
				}
				var ev = new ScoreEvent(this.transform.position, this.BreakScore, this.BreakScoreText, this.Origin.AssistScore, this.Origin.Name);
				LevelScore.Instance.AddTemp(ev, false);
				LevelScore.Instance.AddChaos(this.ChaosBreakScore);
				if (PoliceController.Instance) PoliceController.Instance.Add(this.WantedBreakScore);
			}
		}

		public void OnCollisionEnter(Collision collision)
		{
			if (collision.contacts.Length <= 0 || this.Broken || (this.Once && this.Hits > 0)) return;
			var contact = collision.contacts[0];
			var rigidbody = collision.rigidbody;

			if (this.ScoreLayers == (this.ScoreLayers | (1 << collision.gameObject.layer))) 
			{
				var minHitScoreSqrVelocity = this.MinHitScoreVelocity*this.MinHitScoreVelocity;
				// && binds before ||, so the hitter's own speed is used when it has a rigidbody,
				// else the relative speed; MinHitScoreVelocity 5 needs a squared speed above 25.
				if (collision.rigidbody && collision.rigidbody.velocity.sqrMagnitude > minHitScoreSqrVelocity || !collision.rigidbody && collision.relativeVelocity.sqrMagnitude > minHitScoreSqrVelocity) 
				{
					var actor = collision.gameObject.GetComponentInParent<ScoreEventActor>();
					if (actor && actor.Important) 
					{
						this.Origin = actor;
						// Becoming important lets this actor give credit in turn to the actors it
						// hits.
						this.Important = true;
						this.lastHitTime = Time.time;
						// Keeps whichever hit gives the larger score plus assist.
						if (this.HitScore+this.Origin.AssistScore > this.tempScore+this.tempAssistScore) 
						{
							this.tempScore = this.HitScore;
							this.tempText = this.HitScoreText;
							this.tempAssistScore = this.Origin.AssistScore;
							this.tempAssistText = this.Origin.Name;
						}
						// Hits is counted only for scored hits, which is what Once checks; the first
						// one adds chaos.
						this.Hits += 1;
						if (this.Hits <= 1)
							LevelScore.Instance.AddChaos(this.ChaosScore);

						if (this.BreakOnHit) 
						{
							this.Break();
						}
					}
				}
			}
		}
	}
}
