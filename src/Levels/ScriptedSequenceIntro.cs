/*
 * Drives the intro animation from game state transitions. Going from Loading to LevelIntro plays
 * the Intro clip. Going from LevelIntro to Level plays Stop and returns the camera to its in-car
 * gameplay position. The listener is added in Start and removed in OnDestroy.
 */
using Crossing.Cameras;
using UnityEngine;

namespace Crossing.Levels
{
    public class ScriptedSequenceIntro : MonoBehaviour
    {
        private Animator animator;

        private void Start()
        {
            animator = GetComponent<Animator>();
            StateManager.Instance.OnChange.AddListener(OnStateChange);
        }

        private void OnStateChange(State previous, State next)
        {
            // Return to original 3rd person camera after the intro
            if (previous == State.LevelIntro && next == State.Level)
            {
                // Layer 0 from normalized time 0, so the Stop state always starts from its
                // beginning.
                animator.Play("Stop", 0, 0);
                CrossingCamera.Instance.ChangePosition(CameraPosition.CameraPositionGroup.CarIngame);
            }

            if (previous == State.Loading && next == State.LevelIntro)
            {
                animator.Play("Intro", 0, 0);
            }
        }

        private void OnDestroy()
        {
            StateManager.Instance.OnChange.RemoveListener(OnStateChange);
        }
    }
}
