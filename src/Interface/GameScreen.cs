/*
 * Drives the in-game heads-up display, turning level, player, police and goal state into text,
 * meter fills, colours and small animations. StateEnter resets per-run values, subscribes to score
 * and police events and queues the controls screen; StateExit removes those listeners and destroys
 * leftover goal rows. Between them, StateUpdate runs every frame and polls the level singletons
 * directly, easing displayed values toward targets that the event handlers set. The score total,
 * the pulse scales and the hat cooldown fill are all stored targets that the per-frame update
 * moves toward with Lerp, so the handlers only set numbers and never touch the widgets' per-frame
 * state.
 */
using FullInspector;
using cydarel.Interface;
using cydarel.Tweening;
using Crossing.Cameras;
using Crossing.Effects;
using Crossing.Levels;
using Crossing.Levels.Generators;
using Crossing.Levels.Goals;
using Crossing.Levels.Scores;
using Crossing.Levels.Traffic;
using Crossing.Levels.Traffic.Attachments;
using Crossing.Services;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SA.Analytics.Google;
using Crossing.Interface.Social;

namespace Crossing.Interface
{
    public class GameScreen : MenuScreen
    {
        #region ▸ Fields

        [InspectorCategory("Hierarchy")]
        public Button RestartButton;

        [InspectorCategory("Hierarchy")]
        public Button ChangeCameraButton;

        [InspectorCategory("Hierarchy")]
        public Text ScoreText;

        [InspectorCategory("Hierarchy")]
        public Text CurrencyText;

        [InspectorCategory("Hierarchy")]
        public Text LevelSpecificScoreText;

        [InspectorCategory("Hierarchy")]
        public Image LevelSpecificScoreImage;

        [InspectorCategory("Hierarchy")]
        public Text LevelSpecificScoreName;

        [InspectorCategory("Hierarchy")]
        public Text TimerText;

        [InspectorCategory("Hierarchy")]
        public Navigation.NavigationArrow[] NavigationArrows;

        [InspectorCategory("Hierarchy")]
        public RectTransform DamageFill;

        [InspectorCategory("Hierarchy")]
        public RectTransform WantedFill;

        [InspectorCategory("Hierarchy")]
        public RectTransform FuelFill;

        [InspectorCategory("Hierarchy")]
        public RectTransform BustedParent;

        [InspectorCategory("Hierarchy")]
        public RectTransform BustedFill;

        [InspectorCategory("Hierarchy")]
        public RectTransform StarsParent;

        [InspectorCategory("Hierarchy")]
        public RectTransform ChaosParent;

        [InspectorCategory("Hierarchy")]
        public RectTransform ChaosFill;

        [InspectorCategory("Hierarchy")]
        public Image ChaosImage;

        [InspectorCategory("Hierarchy")]
        public Menu ControlsMenu;

        [InspectorCategory("Hierarchy")]
        public RectTransform WrongWayParent;

        [InspectorCategory("Hierarchy")]
        public RectTransform GoalParent;

        [InspectorCategory("Hierarchy")]
        public GameObject GoalItemPrefab;

        [InspectorCategory("Hierarchy")]
        public RectTransform HatParent;

        [InspectorCategory("Hierarchy")]
        public Image HatCooldown;

        [InspectorCategory("Hierarchy")]
        public Image HatIcon;

        [InspectorCategory("Setup")]
        public Color StarInactiveColor;

        [InspectorCategory("Setup")]
        public Color StarActiveColor;

        [InspectorCategory("Setup")]
        public string TotalScoreFormat;

        [InspectorCategory("Setup")]
        public string CurrencyFormat;

        [InspectorCategory("Setup")]
        public float TotalScoreCountSpeed;

        [InspectorCategory("Setup")]
        public string LevelSpecificScoreFormat;

        [InspectorCategory("Setup")]
        public string TimerFormat;

        [InspectorCategory("Setup")]
        public float ControlsDelay;

        [InspectorCategory("Setup")]
        public Color ChaosMeterColor;

        [InspectorCategory("Setup")]
        public Color ChaosMeterActiveColor;

        [InspectorCategory("Setup")]
        public float WrongWayTolerance;

        [InspectorCategory("Game Tweens")]
        public GoTweenSetup StarActiveTween;

        [InspectorCategory("Game Tweens")]
        public float ScoreAddOffset;

        [InspectorCategory("Game Tweens")]
        public float CoinAddOffset;

        [InspectorCategory("Game Tweens")]
        public float WrongWayOffset;
     
        /// <summary>
        /// Seconds the player has kept moving backward while behind the furthest row reached; it
        /// resets to zero as soon as progress stops falling or the player is back on that row.
        /// </summary>
        private float wrongWayDuration;

        /// <summary>
        /// Current scale of the score and coin labels; the add handlers jump them to an offset and
        /// StateUpdate eases them back to 1.
        /// </summary>
        private float currentScoreAddScale = 1f;
        private float currentCoinAddScale = 1f;

        /// <summary>
        /// Score shown on screen, eased each frame toward desiredTotalScore, which OnScoreAdd sets
        /// to the level's running total.
        /// </summary>
        private float currentTotalScore;
        private float desiredTotalScore;
        /// <summary>
        /// Store currency read when the screen is entered; the currency label shows it plus coins
        /// collected this level rather than polling the store every frame.
        /// </summary>
        private int startingCurrency;

        /// <summary>
        /// Progress from the previous frame, compared with the current value to tell whether the
        /// player is moving backward.
        /// </summary>
        private float lastPlayerProgress;
        private float playerProgress;

        /// <summary>
        /// Furthest progress reached since StateEnter, which resets it; rows below its whole part
        /// count as already visited.
        /// </summary>
        private float maxPlayerProgress;

        private float desiredHatCooldown;

        /// <summary>
        /// Goal rows currently spawned, used to avoid creating a second row for a goal and
        /// destroyed on StateExit.
        /// </summary>
        private List<GoalItem> goalItems = new List<GoalItem>();

        #endregion

        #region ▸ Public Methods

        public override void Initialize(Menu menu)
        {
            base.Initialize(menu);

            if (RestartButton)
            {
                // The restart button only opens the pause screen, so restarting goes through that
                // screen.
                RestartButton.onClick.AddListener(() =>
                {
                    Menu.ChangeScreen<PauseScreen>(true);
                });
            }

            if (ChangeCameraButton)
            {
                ChangeCameraButton.onClick.AddListener(() =>
                {
                    CrossingCamera.Instance.ChangePosition();
                });
            }
        }

        public override void StateReady()
        {
            base.StateReady();

            // Arrows are set up once the state is ready rather than in Initialize.
            foreach (Navigation.NavigationArrow arrow in NavigationArrows)
            {
                arrow.Initialize();
            }
        }

        public override void StateEnter()
        {
            base.StateEnter();

            maxPlayerProgress = 0f;
           
			Manager.Client.SendScreenHit("game");
			SocialMenu.Instance.Hide();

            // Clears any held control button state left over from a previous run before the
            // controls screen is shown.
            ControlButton.Reset();
			Fade.Instance.FadeIn();

			LevelScore.Instance.OnScoreAdd.AddListener(OnScoreAdd, true);
            LevelScore.Instance.OnTempScoreAdd.AddListener(OnTempScoreAdd, true);
            LevelScore.Instance.OnCoinAdd.AddListener(OnCoinAdd, true);
            LevelScore.Instance.OnChaosAdd.AddListener(OnChaosAdd, true);

            // Police events are optional because some levels may run without a PoliceController.
            if (PoliceController.Instance)
            {
                PoliceController.Instance.OnStarActive.AddListener(OnStarActive, true);
            }

            // Zeroes both score values and writes the label, since StateUpdate skips writing a
            // zero total.
            ClearScore();

            // Switches the controls screen after a short delay instead of at once; see
            // ShowControls.
            StartCoroutine(ShowControls());

			// Without a store service the previous startingCurrency value is kept.
			if (ServiceManager.Instance.StoreService != null)
			{
				startingCurrency = ServiceManager.Instance.StoreService.GetCurrency();

			}

			if (LevelSpecificScore.Instance)
			{
				if (LevelSpecificScoreImage)
				{
					LevelSpecificScoreImage.sprite = LevelSpecificScore.Instance.ScoreImage;
				}

				if (LevelSpecificScoreName)
				{
					LevelSpecificScoreName.text = LevelSpecificScore.Instance.ScoreName;
                }
            }
            
            // The hat panel starts hidden and is only turned on by StateUpdate once a hat with a
            // cooldown ability is found.
            HatParent.gameObject.SetActive(false);

            // Stops the device from dimming or sleeping while playing, since play may go on
            // without touch input.
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
        }

        public override void StateUpdate()
        {
            base.StateUpdate();

            // Exponential ease toward the target, for example with TotalScoreCountSpeed 5 and a
            // 0.02 second frame the step is 10% of the gap, so 0 toward 100 shows 10; once within
            // 1 it snaps so the label ends on the exact total.
            currentTotalScore = Mathf.Lerp(currentTotalScore, desiredTotalScore, TotalScoreCountSpeed * Time.deltaTime);
            if (Mathf.Abs(currentTotalScore - desiredTotalScore) < 1f)
            {
                currentTotalScore = desiredTotalScore;
            }

			// A zero total is not written here, so ClearScore is the place that shows the zeroed
			// label.
			if (currentTotalScore > 0)
			{
				ScoreText.text = string.Format(TotalScoreFormat, currentTotalScore);
			}

			if (CurrencyText)
			{
				CurrencyText.text = string.Format(CurrencyFormat, startingCurrency + LevelScore.Instance.Coins);
			}

			if (LevelSpecificScoreText && LevelSpecificScore.Instance)
			{
				if (LevelSpecificScoreName)
				{
					LevelSpecificScoreName.text = LevelSpecificScore.Instance.ScoreName;
				}

				LevelSpecificScoreText.text = string.Format(LevelSpecificScoreFormat, LevelSpecificScore.Instance.Score);
			}

			if (FuelFill && PlayerCar.Instance)
			{                
                float fill = 1f;

                // A car with no fuel capacity shows a full bar instead of dividing by zero.
                if (PlayerCar.Instance.MaxFuel > 0f)
                {
                    fill = PlayerCar.Instance.Fuel / PlayerCar.Instance.MaxFuel;
                }
                
				FuelFill.transform.localScale = new Vector3(fill, 1f, 1f);
			}

			if (DamageFill && PlayerCar.Instance)
			{
				float fill = PlayerCar.Instance.Damage / PlayerCar.Instance.ExplodeDamageLimit;
				DamageFill.transform.localScale = new Vector3(fill, 1f, 1f);
			}

			if (WantedFill && PlayerCar.Instance && PoliceController.Instance)
			{
				// The last wanted star's Level is treated as the top of the meter; with
				// WantedLevel 30 and a last level of 60 the bar is half full, and Clamp01 keeps it
				// at full past that.
				float maxWantedLevel = PoliceController.Instance.WantedStars[PoliceController.Instance.WantedStars.Count - 1].Level;
				float wantedFill = Mathf.Clamp01(PoliceController.Instance.WantedLevel / maxWantedLevel);
				WantedFill.transform.localScale = new Vector3(wantedFill, 1f, 1f);
			}

			bool busted = false;
			// The busted panel shows only when the busted value is above 0.1, so small values
			// never flash it; if any needed reference is missing it stays hidden.
			if (BustedFill && PlayerCar.Instance && PoliceController.Instance)
			{
				float bustedFill = PoliceController.Instance.Busted;
                if (bustedFill > 0.1f)
                {
                    busted = true;
                }
                                
				BustedFill.transform.localScale = new Vector3(bustedFill, 1f, 1f);
			}

			if (BustedParent)
			{
				BustedParent.gameObject.SetActive(busted);
            }

            // Progress is only updated for infinite levels; elsewhere it keeps its last value, so
            // the wrong-way timer never grows.
            lastPlayerProgress = playerProgress;
            if (InfiniteLevelGenerator.InfiniteInstance)
            {
                playerProgress = InfiniteLevelGenerator.InfiniteInstance.PlayerProgress;
            }

            maxPlayerProgress = Mathf.Max(maxPlayerProgress, playerProgress);
                       
            // Example: with max progress 7.8 the player at 7.2 is still on row 7 and counts as on
            // the new row, but at 5.4 and falling the timer grows each frame until it passes
            // WrongWayTolerance.
            bool playerIsOnNewRow = Mathf.FloorToInt(playerProgress) >= Mathf.FloorToInt(maxPlayerProgress);
            wrongWayDuration = playerIsOnNewRow || lastPlayerProgress <= playerProgress ? 0f : wrongWayDuration + Time.deltaTime;
            bool wrongWay = wrongWayDuration > WrongWayTolerance;

            // While not wrong-way the warning eases toward WrongWayOffset; while wrong-way it
            // eases to y 0, at roughly 10 times the frame time per step.
            float wrongWayOffset = !wrongWay ? WrongWayOffset : 0;
            Vector2 wrongWayPosition = WrongWayParent.anchoredPosition;
            wrongWayPosition.y = Mathf.Lerp(wrongWayPosition.y, wrongWayOffset, 10 * Time.deltaTime);
            WrongWayParent.anchoredPosition = wrongWayPosition;

            if (ChaosFill)
            {
                float chaosAmount = LevelScore.Instance.InterpolatedChaos;
                ChaosFill.transform.localScale = new Vector3(chaosAmount, 1f, 1f);
            }

            if (ChaosImage)
            {
                Color meterColor = LevelScore.Instance.ChaosActive ? ChaosMeterActiveColor : ChaosMeterColor;
                ChaosImage.color = Color.Lerp(ChaosImage.color, meterColor, 10f * Time.deltaTime);
            }

            // Runs only while the hat panel is inactive, so the icon is set once when a hat with a
            // timed ability first appears; the Count check short-circuits before the key lookup.
            if (PlayerCar.Instance && HatParent && !HatParent.gameObject.activeInHierarchy)
            {
                if (PlayerCar.Instance.Attachments.Count > 0 && PlayerCar.Instance.Attachments.ContainsKey(AttachmentSlot.Hat))
                {
                    Attachment attachment = PlayerCar.Instance.Attachments[AttachmentSlot.Hat];
                    if (attachment.Ability && attachment.Ability.Cooldown > 0f)
                    {
                        HatParent.gameObject.SetActive(true);

                        HatIcon.sprite = attachment.Icon;
                    }
                }
            }

            // Defaults to full so the cooldown image stays full whenever no hat ability applies.
            desiredHatCooldown = 1;
            if (PlayerCar.Instance && PlayerCar.Instance.Attachments.Count > 0 && PlayerCar.Instance.Attachments.ContainsKey(AttachmentSlot.Hat))
            {
                Attachment attachment = PlayerCar.Instance.Attachments[AttachmentSlot.Hat];
                if (attachment.Ability && attachment.Ability.Cooldown > 0f)
                {
                    // The fill is the fraction of the cooldown that remains according to Timer.
                    // For example, with Cooldown 10 and Timer 4 the fill is 0.6. A hat ability
                    // with Cooldown 0 keeps the fill at 1, as the panel above skips those.
                    desiredHatCooldown = (attachment.Ability.Cooldown - attachment.Ability.Timer) / attachment.Ability.Cooldown;
                }
            }

            // Eased rather than set, so a newly started cooldown sweeps down smoothly instead of
            // jumping.
            HatCooldown.fillAmount = Mathf.Lerp(HatCooldown.fillAmount, desiredHatCooldown, 10f * Time.deltaTime);

            if (StarsParent && PoliceController.Instance)
            {
                // Stars in the hierarchy run in the opposite order to WantedStars; with three
                // children, child 0 shows the star at index 2. Inactive children or those without
                // an Image are skipped.
                for (int i = 0; i < StarsParent.childCount; i++)
                {
                    Transform star = StarsParent.GetChild(i);
                    if (!star.gameObject.activeInHierarchy)
                    {
                        continue;
                    }

                    Image starImage = star.GetComponentInChildren<Image>();
                    if (!starImage)
                    {
                        continue;
                    }

                    int reversedIndex = (StarsParent.childCount - i - 1);
                    PoliceController.WantedStar wantedStar = PoliceController.Instance.WantedStars[reversedIndex];

                    Color color = !wantedStar.Active ? StarInactiveColor : StarActiveColor;
                    starImage.color = color;
                }
            }

            if (TimerText)
            {
                if (LevelTimer.Instance && LevelTimer.Instance.Enabled)
                {
                    TimerText.text = string.Format(TimerFormat, LevelTimer.Instance.CurrentTime);
                }
                else
                {
                    TimerText.text = string.Empty;
                }
            }

            // Uses unscaled time so the pulse still settles when the game is paused or slowed; for
            // example 1.5 with a 0.02 second frame eases to 1.47.
            currentScoreAddScale = Mathf.Lerp(currentScoreAddScale, 1f, 3f * Time.unscaledDeltaTime);
			if (ScoreText)
			{
				ScoreText.rectTransform.localScale = Vector3.one * currentScoreAddScale;
			}

			currentCoinAddScale = Mathf.Lerp(currentCoinAddScale, 1f, 3f * Time.unscaledDeltaTime);
			if (CurrencyText)
			{
				CurrencyText.rectTransform.localScale = Vector3.one * currentCoinAddScale;
			}

			if (LevelGoals.Instance)
            {
                // Picks active goals marked ShowInList that have no row yet; each new row is
                // spawned under GoalParent and tracked.
                List<Goal> unloadedGoals = LevelGoals.Instance.ActiveGoals.FindAll(g => !goalItems.Exists(gi => gi.Goal == g) && g.ShowInList);
                foreach(Goal goal in unloadedGoals)
                {
                    GameObject goalItemInstance = Instantiate(GoalItemPrefab, GoalParent);
                    GoalItem goalItem = goalItemInstance.GetComponentInChildren<GoalItem>();
                    goalItem.Initialize(goal);

                    // Drops rows that destroyed themselves after their goal ended; Unity's
                    // overloaded bool is false for destroyed objects.
                    goalItems.RemoveAll(gi => !gi);
                    goalItems.Add(goalItem);
                }
            }
        }

        public override void StateExit()
        {
            base.StateExit();

			// Matches the subscriptions made in StateEnter so handlers do not fire while the
			// screen is not shown.
			LevelScore.Instance.OnScoreAdd.RemoveListener(OnScoreAdd);
            LevelScore.Instance.OnTempScoreAdd.RemoveListener(OnTempScoreAdd);
            LevelScore.Instance.OnCoinAdd.RemoveListener(OnCoinAdd);
            LevelScore.Instance.OnChaosAdd.RemoveListener(OnChaosAdd);

            if (PoliceController.Instance)
            {
                PoliceController.Instance.OnStarActive.RemoveListener(OnStarActive);
            }
            
            // Clears the controls menu so no input screen stays up after leaving the game screen.
            ControlsMenu.ChangeScreen("Empty", true);

            // Rows that already destroyed themselves are skipped before destroying the rest, then
            // the list is emptied for the next run.
            goalItems.ForEach(gi =>
            {
                if (gi)
                {
                    Destroy(gi.gameObject);
                }
            });

            goalItems.Clear();
        }

        #endregion
        #region ▸ Private Methods

        private IEnumerator ShowControls()
        {
            // WaitForSeconds uses scaled time; after the wait the controls screen whose name
            // matches the current input type setting is opened.
            yield return new WaitForSeconds(0.1f);

            if (ControlsMenu)
            {
                ControlsMenu.ChangeScreen(Settings.Values.InputType.ToString(), true);
            }
        }

        private void OnScoreAdd(int score)
        {
            if (ScoreText)
            {
                // The event carries the level's running total, not an increment, so it becomes the
                // new target and the label pulses to ScoreAddOffset.
                desiredTotalScore = score;
                currentScoreAddScale = ScoreAddOffset;
            }
        }

        private void OnCoinAdd(int coin)
        {
            // Only the pulse is set here; the currency text itself is rebuilt every frame from the
            // level's coin count.
            if (CurrencyText)
            {
                currentCoinAddScale = CoinAddOffset;
            }
        }

        private void OnTempScoreAdd(ScoreEvent scoreEvent)
        {
            if (ScoreText)
            {
                // Don't show too far away score
                float distance = Vector3.Distance(scoreEvent.Position, PlayerCar.Instance.transform.position);
                if (distance > 50f)
                {
                    return;
                }

                // Don't show behind camera score
                Vector3 dirToScoreEvent = (scoreEvent.Position - CrossingCamera.Instance.transform.position).normalized;
                // A dot product of zero or below means the event is at or behind the camera's
                // plane, 90 degrees or more off its forward direction.
                if (Vector3.Dot(CrossingCamera.Instance.transform.forward, dirToScoreEvent) <= 0f)
                {
                    return;
                }

                // Floating text shows the score plus assist score, and only when that sum is
                // positive.
                if (scoreEvent.Score + scoreEvent.AssistScore > 0)
                {
                    EffectInterface.Instance.Score(scoreEvent.Position, "+" + (scoreEvent.Score + scoreEvent.AssistScore));
                }                
            }
        }

        private void ClearScore()
        {
			currentTotalScore = 0;
			desiredTotalScore = 0;
			ScoreText.text = string.Format(TotalScoreFormat, currentTotalScore);
        }

        /// <summary>
        /// Uses the same reversed mapping as the star colours in StateUpdate, so star index i
        /// animates the child counted from the end.
        /// </summary>
        private void OnStarActive(int i)
        {
            int index = StarsParent.childCount - i - 1;
            Transform star = StarsParent.GetChild(index);
            List<GoTween> tweens = StarActiveTween.CreateTweens(star);
            tweens.ForEach(t =>
            {
                t.play();
                Go.addTween(t);
            });
        }

        private void OnChaosAdd(float chaos)
        {
        }

        private void OnUnloadLevel()
        {
            ClearScore();
        }
        #endregion
    }
}
