/*
 * Turns a UI button into a held on-screen driving control. Pressing sets the static flag for its
 * ControlType, and releasing clears it; other code reads these flags as global input, and Reset
 * clears all of them. Pointer-down and pointer-up handlers are attached only after the pointer
 * enters the button. Leaving detaches them and acts as a release.
 */
using UnityEngine;
using cydarel.Interface.Buttons;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Crossing.Interface
{
	public class ControlButton : ButtonAction
	{
		public enum ControlType
		{
			Gas,
			Brake,
			Handbrake,
			SteeringLeft,
			SteeringRight,
			Fire
		}

		public ControlType Control;
		/// <summary>
		/// The flags are shared by every ControlButton. Two buttons of the same type drive one
		/// flag, so releasing either one clears it.
		/// </summary>
		public static bool Gas;
		public static bool Brake;
		public static bool Handbrake;
		public static bool SteeringLeft;
		public static bool SteeringRight;
		public static bool Fire;

		private EventTrigger.Entry enterEntry;
		private EventTrigger.Entry exitEntry;
		private EventTrigger.Entry downEntry;
		private EventTrigger.Entry upEntry;

		private EventTrigger trigger;

		public static void Reset ()
		{
			Gas = false;
			Brake = false;
			Handbrake = false;
			SteeringLeft = false;
			SteeringRight = false;
			Fire = false;
		}

		public void Initialize ()
		{
			// get or add the event trigger
			trigger = GetComponent<EventTrigger> ();
			if (trigger == null) {
				trigger = gameObject.AddComponent<EventTrigger> ();
			}

			// setup actions
			enterEntry = new EventTrigger.Entry ();
			enterEntry.callback.RemoveAllListeners ();
			enterEntry.eventID = EventTriggerType.PointerEnter;
			enterEntry.callback.AddListener (OnEnter);
			trigger.triggers.Add (enterEntry);
		
			exitEntry = new EventTrigger.Entry ();
			exitEntry.callback.RemoveAllListeners ();
			exitEntry.eventID = EventTriggerType.PointerExit;
			exitEntry.callback.AddListener (OnExit);
			trigger.triggers.Add (exitEntry);
		
			downEntry = new EventTrigger.Entry ();
			downEntry.callback.RemoveAllListeners ();
			downEntry.eventID = EventTriggerType.PointerDown;
			// The down and up entries start with no listener. OnEnter attaches OnDown and OnUp
			// only once the pointer is over the button.
			trigger.triggers.Add (downEntry);
		
			upEntry = new EventTrigger.Entry ();
			upEntry.callback.RemoveAllListeners ();
			upEntry.eventID = EventTriggerType.PointerUp;
			trigger.triggers.Add (upEntry);
		}

		protected override void Awake ()
		{
			base.Awake ();
		
			// Called from Awake so the trigger entries exist before any pointer event arrives.
			Initialize ();
		}

		/// <summary>
		/// Left empty because the control acts on press and release, not on clicks.
		/// </summary>
		protected override void OnClick ()
		{
		}

		private void OnEnter (BaseEventData data)
		{
			downEntry.callback.AddListener (OnDown);
			upEntry.callback.AddListener (OnUp);
		}

		private void OnExit (BaseEventData data)
		{
			downEntry.callback.RemoveListener (OnDown);
			upEntry.callback.RemoveListener (OnUp);
			// Dragging off a held button clears its flag, so the control does not stay on.
			OnUp (null);
		}

		private void OnDown (BaseEventData data)
		{
			// Presses on a non-interactable button are ignored, but a release still clears the
			// flag.
			if (!Button.interactable) {
				return;
			}

			if (Control == ControlType.Gas) {
				Gas = true;
			}
			if (Control == ControlType.Brake) {
				Brake = true;
			}
			if (Control == ControlType.Handbrake) {
				Handbrake = true;
			}
			if (Control == ControlType.SteeringLeft) {
				SteeringLeft = true;
			}
			if (Control == ControlType.SteeringRight) {
				SteeringRight = true;
			}
			if (Control == ControlType.Fire) {
				Fire = true;
			}
		}

		private void OnUp (BaseEventData data)
		{
			// A release always clears the flag, even if the button became non-interactable while
			// held.
			if (Control == ControlType.Gas) {
				Gas = false;
			}
			if (Control == ControlType.Brake) {
				Brake = false;
			}
			if (Control == ControlType.Handbrake) {
				Handbrake = false;
			}
			if (Control == ControlType.SteeringLeft) {
				SteeringLeft = false;
			}
			if (Control == ControlType.SteeringRight) {
				SteeringRight = false;
			}
			if (Control == ControlType.Fire) {
				Fire = false;
			}
		}
	}
}
