/*
 * Drives a three-lamp traffic light by enabling and disabling its renderers. After Delay with red
 * shown, a coroutine loops red, red plus yellow, green, then yellow, each for its duration, and
 * starts a fresh copy of itself for the next cycle. Breaking the light's joint clears Working and
 * turns every lamp off. Working is checked after each wait, so the loop stops without relighting.
 */
using System.Collections;
using FullInspector;
using UnityEngine;

namespace Crossing.Levels.Props
{
	using Crossing.Levels.Generators;
	using Crossing.Levels.Generators.Placeholders;

	public class TrafficLight : MonoBehaviour
	{
		[InspectorCategory("Setup")]
		public bool Working = true;

		[InspectorCategory("Hierarchy")]
		public MeshRenderer RedLight;
		[InspectorCategory("Hierarchy")]
		public MeshRenderer YellowLight;
		[InspectorCategory("Hierarchy")]
		public MeshRenderer GreenLight;

		[InspectorCategory("Setup")]
		public Color RedColor;
		[InspectorCategory("Setup")]
		public Color YellowColor;
		[InspectorCategory("Setup")]
		public Color GreenColor;

		[InspectorCategory("Timing")]
		public float Delay;
		[InspectorCategory("Timing")]
		public float RedDuration;
		[InspectorCategory("Timing")]
		public float YellowDownDuration;
		[InspectorCategory("Timing")]
		public float GreenDuration;
		[InspectorCategory("Timing")]
		public float YellowUpDuration;

		ConfigurableJoint joint;

		protected virtual void Awake()
		{
			// Assigning through material gives each renderer its own material copy, so the tints
			// do not spread to other lights.
			this.RedLight.material.color = this.RedColor;
			this.YellowLight.material.color = this.YellowColor;
			this.GreenLight.material.color = this.GreenColor;
			this.joint = this.GetComponent<ConfigurableJoint>();
		}

		void Start()
		{
			this.StartCoroutine(this.StartSequence());
		}

		IEnumerator StartSequence()
		{
			this.RedLight.enabled = true;
			this.YellowLight.enabled = false;
			this.GreenLight.enabled = false;

			yield return new WaitForSeconds(this.Delay);
			// With Working false from the start, red stays lit after Delay.
			if (this.Working) 
			{
				this.StartCoroutine(this.Sequence());
			}
		}

		IEnumerator Sequence()
		{
			this.RedLight.enabled = true;
			this.YellowLight.enabled = false;
			this.GreenLight.enabled = false;

			// For example, durations of 5, 1, 4 and 1 give an 11 s cycle.
			yield return new WaitForSeconds(this.RedDuration);
			
			if (!this.Working) yield break;

			this.RedLight.enabled = true;
			this.YellowLight.enabled = true;
			this.GreenLight.enabled = false;

			yield return new WaitForSeconds(this.YellowDownDuration);
			
			if (!this.Working) yield break;

			this.RedLight.enabled = false;
			this.YellowLight.enabled = false;
			this.GreenLight.enabled = true;

			yield return new WaitForSeconds(this.GreenDuration);

			if (!this.Working) yield break;

			this.RedLight.enabled = false;
			this.YellowLight.enabled = true;
			this.GreenLight.enabled = false;

			// No lamps are lit after this wait, so only the restart needs the check.
			yield return new WaitForSeconds(this.YellowUpDuration);

			if (this.Working) 
			{
				this.StartCoroutine(this.Sequence());
			}
		}

		void OnJointBreak(float force)
		{
			this.joint = null;
			this.Working = false;
			this.RedLight.enabled = false;
			this.YellowLight.enabled = false;
			this.GreenLight.enabled = false;
		}
	}
}
