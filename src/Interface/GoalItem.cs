/*
 * Shows one goal as a row in the goal list, sliding it in when created and out again once that
 * goal completes or fails. Initialize must be called first: it binds the goal, records where the
 * marks rest and subscribes to goal events. While the goal is active, Update copies the current
 * step's description and shows or hides the timer each frame. When the matching goal ends the
 * handlers unsubscribe, slide the right mark into place and, after a delay, slide the row off and
 * destroy it; OnDestroy covers rows removed sooner.
 */
using cydarel.Tweening;
using Crossing.Levels.Goals;
using UnityEngine;
using UnityEngine.UI;

namespace Crossing.Interface
{
    public class GoalItem : MonoBehaviour
    {
        public Goal Goal;
        public Text Title;
        public Text Text;

        public Text TimerText;
        public RectTransform Timer;

        public RectTransform CompletedMark;
        public RectTransform FailedMark;


        public float StartingMarkOffset = 200;
        public float MarkTweenDuration = 0.5f;
        public float StartingTweenDuration = 1f;

        public float EndingTweenDuration = 1f;
        public float EndingTweenDelay = 1f;
        public float EndingTweenOffsetX = 400f;

        /// <summary>
        /// Resting positions of the marks, recorded in Initialize before the marks are pushed
        /// aside, so the end tweens can bring one back.
        /// </summary>
        private Vector2 startingCompletedMarkPosition;
        private Vector2 startingFailedMarkPosition;

        public RectTransform Container;

        private bool goalActive;
        /// <summary>
        /// Marks are pushed right by StartingMarkOffset, out of their resting place, and the
        /// container is tweened to anchored zero with a back-out ease that ignores time scale.
        /// </summary>
        public void Initialize(Goal goal)
        {
            Goal = goal;
            goalActive = true;

            Title.text = Goal.Name;

            LevelGoals.Instance.OnGoalComplete.AddListener(OnGoalCompleted, true);
            LevelGoals.Instance.OnGoalFail.AddListener(OnGoalFailed, true);

            startingCompletedMarkPosition = CompletedMark.anchoredPosition;
            startingFailedMarkPosition = FailedMark.anchoredPosition;

            CompletedMark.anchoredPosition += Vector2.right * StartingMarkOffset;
            FailedMark.anchoredPosition += Vector2.right * StartingMarkOffset;
                        
            GoTweenConfig tweenConfig = new GoTweenConfig();
            tweenConfig.addTweenProperty(new AnchoredPositionTweenProperty(Vector2.zero));
            tweenConfig.easeType = GoEaseType.BackOut;
            tweenConfig.setUpdateType(GoUpdateType.TimeScaleIndependentUpdate);

            GoTween tween = new GoTween(Container, StartingTweenDuration, tweenConfig);
            Go.addTween(tween);

        }

        private void Update()
        {
            GoalStep currentStepPrefab = Goal.CurrentStepPrefab;
            // Once the goal has ended the description stops updating, so the row keeps its last
            // step text while it slides away.
            if (goalActive && currentStepPrefab)
            {
                Text.text = currentStepPrefab.Description;
            }

            GoalStep currentStepInstance = Goal.CurrentStepInstance;

            // The timer scales to zero when the goal has no timer and eases toward full size when
            // it has one.
            Vector3 timerScale = !Goal.Timer ? Vector3.zero : Vector3.one;
            Timer.localScale = Vector3.Lerp(Timer.localScale, timerScale, 10 * Time.deltaTime);
            if (Goal.Timer && Timer)
            {
                TimerText.text = Goal.TimeLeft.ToString("0#");
            }
        }

        private void OnGoalCompleted(Goal goal)
        {
            // Every row listens to all goals, so events for other goals are ignored here.
            if (goal != Goal)
            {
                return;
            }

            // Unsubscribes at once so a later event for this goal cannot start a second set of
            // tweens.
            goalActive = false;

            LevelGoals.Instance.OnGoalComplete.RemoveListener(OnGoalCompleted);
            LevelGoals.Instance.OnGoalFail.RemoveListener(OnGoalFailed);

            GoTweenConfig markTweenConfig = new GoTweenConfig();
            markTweenConfig.addTweenProperty(new AnchoredPositionTweenProperty(startingCompletedMarkPosition));
            markTweenConfig.easeType = GoEaseType.BackOut;
            markTweenConfig.setUpdateType(GoUpdateType.TimeScaleIndependentUpdate);
            
            GoTween markTween = new GoTween(CompletedMark, MarkTweenDuration, markTweenConfig);
            Go.addTween(markTween);

            // After EndingTweenDelay the row slides to EndingTweenOffsetX with a back-in ease, and
            // its completion callback destroys the whole row object.
            GoTweenConfig tweenConfig = new GoTweenConfig();
            tweenConfig.addTweenProperty(new AnchoredPositionTweenProperty(new Vector2(EndingTweenOffsetX, 0)));
            tweenConfig.easeType = GoEaseType.BackIn;
            tweenConfig.setDelay(EndingTweenDelay);
            tweenConfig.setUpdateType(GoUpdateType.TimeScaleIndependentUpdate);
            
            GoTween tween = new GoTween(Container, EndingTweenDuration, tweenConfig, t =>
            {
                Destroy(gameObject);
            });
            Go.addTween(tween);
        }

        private void OnGoalFailed(Goal goal)
        {
            if (goal != Goal)
            {
                return;
            }

            goalActive = false;

            LevelGoals.Instance.OnGoalComplete.RemoveListener(OnGoalCompleted);
            LevelGoals.Instance.OnGoalFail.RemoveListener(OnGoalFailed);

            // Both tweens here are guarded against missing references; the row is only destroyed
            // by the slide-out tween, so it stays if there is no Container.
            if(FailedMark)
            {
                GoTweenConfig markTweenConfig = new GoTweenConfig();
                markTweenConfig.addTweenProperty(new AnchoredPositionTweenProperty(startingFailedMarkPosition));
                markTweenConfig.easeType = GoEaseType.BackOut;
                markTweenConfig.setUpdateType(GoUpdateType.TimeScaleIndependentUpdate);

                GoTween tween = new GoTween(FailedMark, MarkTweenDuration, markTweenConfig);
                Go.addTween(tween);
            }
            

            if (Container)
            {
                Debug.Log(Goal);
                GoTweenConfig tweenConfig = new GoTweenConfig();
                tweenConfig.addTweenProperty(new AnchoredPositionTweenProperty(new Vector2(EndingTweenOffsetX, 0)));
                tweenConfig.easeType = GoEaseType.BackIn;
                tweenConfig.setDelay(EndingTweenDelay);
                tweenConfig.setUpdateType(GoUpdateType.TimeScaleIndependentUpdate);

                GoTween tween = new GoTween(Container, EndingTweenDuration, tweenConfig, t =>
                {
                    Destroy(gameObject);
                });
                Go.addTween(tween);
            }                        
        }

        /// <summary>
        /// Covers rows destroyed before their goal ends, such as when the game screen exits, so
        /// events do not reach a destroyed row.
        /// </summary>
        private void OnDestroy()
        {
            if (LevelGoals.Instance)
            {
                LevelGoals.Instance.OnGoalComplete.RemoveListener(OnGoalCompleted);
                LevelGoals.Instance.OnGoalFail.RemoveListener(OnGoalFailed);
            }
        }
    }
}
