/*
 * Base behaviour for one step of a goal. It reparents its payload, shows an optional title, and
 * polls Check every frame while the game is in level state. Complete and Fail are both guarded by
 * the Completed and Failed flags, so only the first of them has any effect. Complete hands out
 * rewards, timers, dialog and effects, then raises OnCompleted. Fail notifies LevelGoals, destroys
 * the object and raises OnFail. Subclasses override Check to decide when either one happens.
 */
using Crossing.Cameras;
using Crossing.Effects;
using Crossing.Levels;
using Crossing.Levels.Dialogs;
using Crossing.Levels.Generators;
using Crossing.Levels.Pedestrians;
using Crossing.Levels.Traffic;
using cydarel.Utilities;
using System;
using UnityEngine;

namespace Crossing.Levels.Goals
{
	public abstract class GoalStep : MonoBehaviour
	{
		[Header("Setup")]
		public string Name;
		/// <summary>
		/// MovePayload moves this to the step's parent, so the payload survives when Complete
		/// destroys the step's children.
		/// </summary>
		public Transform Payload;
		public bool SpawnIfCompleted = true;
		public bool RespawnStepsAfterCompleted;
		[Header("Conditions")]
		public bool Fragile;
		/// <summary>
		/// Used only when Fragile is set, and a single hit must be strictly above this value. With
		/// a limit of 10, a hit of 12 fails the step and a hit of exactly 10 does not.
		/// </summary>
		public float FragileHitLimit;
		/// <summary>
		/// Complete copies TimerOnComplete into Goal.Timer. It replaces Goal.TimeLeft only when
		/// TimerTimeOnComplete is positive, then adds AddTimerTimeOnComplete. With 0 and 5 the
		/// current time grows by 5; with 20 and 5 it becomes 25.
		/// </summary>
		public bool SetTimerOnComplete;
		public bool TimerOnComplete;
		public int TimerTimeOnComplete;
		public int AddTimerTimeOnComplete;
		[Header("Reward")]
		public int Coins;
		public bool GameOverOnComplete;
		[Header("Fail")]
		public bool GameOverOnFailed;
		public string GameOverMessage;
		[Header("Effect")]
		public GameObject CompletedEffectPrefab;
		public Vector3 CompletedEffectOffset;
		public GameObject FailEffectPrefab;
		public Vector3 FailEffectOffset;
		[Header("Title")]
		public string TitleLine;
		public Vector3 TitleOffset;
		public Transform TitleTarget;
		public string Description;
		[Header("Dialog")]
		public ScriptedDialog DialogOnComplete;
		[Header("Level Interface")]
		public string ScreenNameOnComplete;
		[Header("Debug")]
		public bool Completed;
		public bool Failed;
		/// <summary>
		/// Complete reads this whenever SetTimerOnComplete is on, so it has to be assigned in that
		/// case.
		/// </summary>
		public Goal Goal;
		public InfiniteLevelModule Module;
		public int ModuleIndex;

		public SafeEvent<GoalStep> OnCompleted = new SafeEvent<GoalStep>();
		public SafeEvent<GoalStep> OnFail = new SafeEvent<GoalStep>();

		protected Effects.GoalTextEffect goalText;

		/// <summary>
		/// Initialize runs here, before Start, so ModuleIndex is already set when Start passes
		/// Module to MovePayload.
		/// </summary>
		void Awake()
		{
			Initialize();

			if (!TitleTarget)
			{
				TitleTarget = transform;
			}
		}

		public void Initialize()
		{
			Module = GetComponentInParent<InfiniteLevelModule>();
			if (Module)
			{
				ModuleIndex = Module.Index;
			}
		}

		protected virtual void Start()
		{
			// An empty TitleLine shows no title. A zero TitleOffset uses the GoalText overload
			// that takes no offset.
			if (TitleLine.Length > 0)
			{
				if (TitleOffset.sqrMagnitude == 0f)
				{
					goalText = EffectInterface.Instance.GoalText(TitleTarget, TitleLine);
				}
				else
				{
					goalText = EffectInterface.Instance.GoalText(TitleTarget, TitleLine, TitleOffset);
				}
			}

			if (PlayerCar.Instance)
			{
				// OnDestroy removes this listener again.
				PlayerCar.Instance.OnDamage.AddListener(OnPlayerDamage);
			}

			MovePayload(Module);
		}

		protected virtual void MovePayload(InfiniteLevelModule module)
		{
			// In an infinite level the payload is also tied to the module's despawn. Otherwise it
			// is only reparented and renamed.
			if (Payload && InfiniteLevelGenerator.InfiniteInstance)
			{
				Payload.transform.SetParent(transform.parent, true);
				Payload.name = Name + " (Payload)";

				if (module)
				{
					module.OnDespawn.AddListener(OnModuleDespawn);
				}
			}
			else if (Payload)
			{
				Payload.transform.SetParent(transform.parent, true);
				Payload.name = Name + " (Payload)";
			}
		}

		void OnModuleDespawn(InfiniteLevelModule module)
		{
			if (Payload)
			{
				Destroy(Payload.gameObject);
			}
			// Unity's overloaded bool test is false once the step is already destroyed, so the
			// step is not destroyed twice.
			if (this)
			{
				Destroy(gameObject);
			}
			module.OnDespawn.RemoveListener(OnModuleDespawn);
		}

		void OnPlayerDamage(float damage)
		{
			if (Fragile)
			{
				if (damage > FragileHitLimit)
				{
					Fail("fragile");
				}
			}
		}

		protected void Update()
		{
			if (Completed || Failed)
			{
				return;
			}

			if (StateManager.Instance.State == State.Level)
			{
				Check();
			}
		}

		public virtual void Check()
		{
			if (InfiniteLevelGenerator.InfiniteInstance)
			{
				// With a ModuleIndex of 3, the step fails once the player reaches module 5. Module
				// 4 is still allowed.
				if (InfiniteLevelGenerator.InfiniteInstance.PlayerModuleIndex > ModuleIndex + 1)
				{
					Fail("passed module");
				}
			}
		}

		public virtual void Complete()
		{
			if (Completed || Failed)
			{
				return;
			}

			SA.Analytics.Google.Manager.Client.SendEventHit("goalstep", "complete", Name, 1, true);

			if (DialogOnComplete != null)
			{
				DialogOnComplete.Initialize(Payload);
				DialogOnComplete.Speak();
			}

			if (!string.IsNullOrEmpty(ScreenNameOnComplete) && Interface.LevelMenu.Instance)
			{
				Interface.LevelMenu.Instance.ChangeScreen(ScreenNameOnComplete);
			}

			// Set before LevelStats and LevelGoals are notified, so they see the finished state
			// and any repeated Complete call returns at the guard.
			Completed = true;
			if (LevelStats.Instance)
			{
				LevelStats.Instance.AddGoalCompleted(this);
			}

			if (Coins != 0)
			{
				LevelScore.Instance.AddCoin(Coins);
			}

			if (LevelGoals.Instance)
			{
				LevelGoals.Instance.OnGoalStepComplete.Invoke(this);
			}

			if (CompletedEffectPrefab)
			{
				EffectsFactory.Spawn(CompletedEffectPrefab, transform.position + CompletedEffectOffset, default(Quaternion), 5f);
			}

			if (SetTimerOnComplete)
			{
				Goal.Timer = TimerOnComplete;
				if (TimerTimeOnComplete > 0)
				{
					Goal.TimeLeft = TimerTimeOnComplete;
				}
				Goal.TimeLeft += AddTimerTimeOnComplete;
			}

			if (GameOverOnComplete && Crossing.Interface.GameMenu.Instance)
			{
				Crossing.Interface.GameMenu.Instance.GameOver(GameOverMessage);
			}

			if (goalText)
			{
				goalText.Destroy();
			}
			// The payload is no longer a child by now, so only the step's own children are
			// removed.
			for (int i = 0; i < transform.childCount; ++i)
			{
				Destroy(transform.GetChild(i).gameObject);
			}

			OnCompleted.Invoke(this);
		}

		public virtual void Fail(string reason = "", bool triggerGameOver = false)
		{
			if (Completed || Failed || !PlayerCar.Instance)
			{
				return;
			}

			Failed = true;
			if (LevelGoals.Instance)
			{
				LevelGoals.Instance.OnGoalStepFail.Invoke(this);
			}

			// A game over on failure needs both the triggerGameOver argument and GameOverOnFailed.
			if (triggerGameOver)
			{
				if (GameOverOnFailed && Crossing.Interface.GameMenu.Instance)
				{
					Crossing.Interface.GameMenu.Instance.GameOver(GameOverMessage);
				}
			}

			Debug.Log("Goal step failed " + gameObject.name + " because: " + reason);

			// Unity destroys the object at the end of the frame, so OnFail listeners still get a
			// live step. The OnDestroy that follows calls Fail again, which returns because Failed
			// is already set.
			Destroy(gameObject);
			OnFail.Invoke(this);
		}

		/// <summary>
		/// With no player car, only the payload is destroyed. Otherwise the title and the damage
		/// listener are removed, and a step that has not finished is marked as failed.
		/// </summary>
		protected virtual void OnDestroy()
		{
			if (!PlayerCar.Instance)
			{
				if (Payload)
				{
					Destroy(Payload.gameObject);
				}
				Debug.Log("goal step destroy payload " + gameObject.name);
				return;
			}

			if (goalText)
			{
				goalText.Destroy();
			}

			PlayerCar.Instance.OnDamage.RemoveListener(OnPlayerDamage);
			Fail("goal step destroyed");
		}
	}
}
