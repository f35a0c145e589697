using Crossing.Cameras;
using UnityEngine;

namespace Crossing
{
    /// <summary>
    /// Controls the flow of time. Use this to setup slo-mo effects and
    /// general pausing.
    /// </summary>
    public class TimeManager : MonoBehaviour
    {
        /// <summary>
        /// Maintains a singleton instance that can be referenced in the scene.
        /// </summary>
        public static TimeManager Instance;

        /// <summary>
        /// The speed the time scale moves towards it's desired scale.
        /// </summary>
        public float ChangeSpeed;

        /// <summary>
        /// The fixed delta time is Time.timeScale * PhysicsFactor.
        /// </summary>
        public float PhysicsFactor;

        /// <summary>
        /// The minimum time scale to use when pausing. Set to 0
        /// if you want the whole game paused. Otherwise it's some
        /// slo-mo variant.
        /// </summary>
        public float MinimumTimeScale;

        /// <summary>
        /// The target that Time.timeScale eases toward each frame.
        /// </summary>
        private float desiredTimeScale = 1.0f;
        /// <summary>
        /// Null means no timed reset is pending; otherwise it counts seconds left in real time.
        /// </summary>
        private float? remainingDuration;
        /// <summary>
        /// The owner of the current pause; while it is set, Set is ignored and Resume must pass the
        /// same object.
        /// </summary>
        private Object pauseLock;

        private void Awake()
        {
            Instance = this;
        }

        private void Update()
        {
            if (remainingDuration != null)
            {
                // Unscaled time is used so the slow motion does not stretch its own duration.
                remainingDuration -= Time.unscaledDeltaTime;
                if (remainingDuration.Value < 0.0f)
                {
                    desiredTimeScale = 1.0f;
                    remainingDuration = null;

                    // When slow motion ends, the camera goes back to its in-game view only if it
                    // is still in the slow-motion group.
                    if (CrossingCamera.Instance && CrossingCamera.Instance.Position)
                    {
                        if (CrossingCamera.Instance.Position.Group == CameraPosition.CameraPositionGroup.CarSlomo)
                        {
                            CrossingCamera.Instance.ChangePosition(CameraPosition.CameraPositionGroup.CarIngame, false, 0);   
                        }
                    }
                }
            }

            // ChangeSpeed is a fraction of the remaining gap per frame, so the easing speed
            // depends on frame rate. With 0.1 the scale moves from 1.0 to 0.2 in steps of 0.92,
            // then 0.848, and so on.
            Time.timeScale = Mathf.Lerp(Time.timeScale, desiredTimeScale, ChangeSpeed);
            // Physics steps shrink with time scale; with PhysicsFactor 0.02 and scale 0.5 the
            // fixed step is 0.01.
            Time.fixedDeltaTime = Time.timeScale * PhysicsFactor;
            
            if (Input.GetKeyDown(KeyCode.T) && Application.isEditor)
            {
                Set(0.2f, 5.0f);
            }
        }

        /// <summary>
        /// Sets the current desired time scale. If a duration is given, the time
        /// scale will be reset back to full speed after that duration. You may not
        /// use this while the time manager is paused.
        /// </summary>
        /// <param name="timeScale">The new desired time scale.</param>
        /// <param name="duration">An optional duration to reset the time scale back to full speed.</param>
        public void Set(float timeScale, float? duration = null)
        {
            if (pauseLock != null)
            {
                return;
            }
            // Any slowdown below full speed switches the camera to the slow-motion view.
            if (timeScale < 1.0f)
            {
                CrossingCamera.Instance.ChangePosition(CameraPosition.CameraPositionGroup.CarSlomo, true, -1);
            }
            desiredTimeScale = timeScale;
            remainingDuration = duration;
        }

        /// <summary>
        /// Forces the time scale to reach the minimum time scale and remain there until
        /// someone calls Resume.
        /// </summary>
        /// <param name="pauseLock">The object who is pausing the game. This locks the pause and desired
        /// time scale until someone calls Resume with the same object. Use this if you want
        /// different parts of your application to pause the game but don't
        /// necessarily have to unlock it.</param>
        public void Pause(Object pauseLock = null)
        {
            desiredTimeScale = MinimumTimeScale;
            remainingDuration = null;
            // A null lock pauses without a lock, so any Resume call can end it.
            this.pauseLock = pauseLock;
        }

        /// <summary>
        /// Forces the time scale to reach a scale of 1.0
        /// </summary>
        /// <param name="pauseLock">The object that paused the time manager in the first place.</param>
        public void Resume(Object pauseLock = null)
        {
            // A locked pause resumes only when given the same object; an unlocked pause resumes
            // for any caller.
            if (this.pauseLock != null && this.pauseLock != pauseLock)
            {
                return;
            }
            this.pauseLock = null;
            desiredTimeScale = 1.0f;
            remainingDuration = null;
        }
    }
}
