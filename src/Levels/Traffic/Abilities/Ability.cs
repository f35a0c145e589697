/*
 * Base for player-car abilities with a cooldown. Each frame, Update counts the timer down, marks
 * the ability available once the timer reaches zero, and calls Activate whenever the fire input or
 * the fire control button reports true. Activate runs only when the ability is available and the
 * car exists and is not exploding; it then sends an analytics hit, restarts the cooldown and calls
 * the subclass's Power.
 */
using UnityEngine;

using SA.Analytics.Google;



namespace Crossing.Levels.Traffic.Abilities
{
    public abstract class Ability : MonoBehaviour
    {
        [Header("Setup")]
        public float Cooldown;
        [Header("Debug")]
        public bool Available;
        public float Timer;

        protected Car Car;

        protected void Awake()
        {
        }

        protected virtual void Start()
        {
            // Bound to the player car singleton, so every ability acts on the player's car,
            // whichever object it sits on.
            Car = PlayerCar.Instance;
        }

        public virtual void Update()
        {
            if (Timer > 0f)
            {
                Available = false;
                Timer -= Time.deltaTime;
            }

            if (Timer <= 0f)
            {
                Available = true;
            }

            if (InputWrapper.Instance.Fire || Crossing.Interface.ControlButton.Fire)
            {
                Activate();
            }
        }

        public void Activate()
        {
            if (!Available || !Car || Car.Exploding)
            {
                return;
            }


            Manager.Client.SendEventHit("ability", "activate", name, 1);


            Available = false;
            Timer = Cooldown;
            Power();
        }

        public abstract void Power();

        protected virtual void OnDestroy()
        {
        }
    }
}
