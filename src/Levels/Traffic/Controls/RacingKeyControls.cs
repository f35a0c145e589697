/*
 * Maps keyboard directions from InputWrapper onto the player car's gas, brake, handbrake and
 * steering, smoothing each value. It also handles low-speed reversing, handbrake pulses during
 * sustained fast steering, and respawn on the reset key.
 */
using UnityEngine;

namespace Crossing.Levels.Traffic.Controls
{
    public class RacingKeyControls : CarControls
    {
        /// <summary>
        /// Seconds of continuous steering above the speed limit, reduced after each handbrake
        /// pulse.
        /// </summary>
        private float handbrakeSteering;

        public RacingKeyControls()
        {

        }

        public override void Control()
        {
            PlayerCar playerCar = PlayerCar.Instance;

            if (!playerCar)
            {
                return;
            }

            bool gas = InputWrapper.Instance.Forward;
            bool brake = InputWrapper.Instance.Back;

            // Reverse is engaged or dropped only below speed 5; at speed the current direction is
            // kept.
            if (playerCar.CarController.speed < 5f)
            {
                playerCar.CarController.reversing = brake && !gas;
            }

            bool overallHandbrake = false;
            if (playerCar.CarController.reversing)
            {
                // Gas pressed while reversing becomes a handbrake instead.
                if (gas)
                {
                    overallHandbrake = true;
                }
            }

            playerCar.GasInput = Mathf.Lerp(playerCar.GasInput, !gas ? 0f : 1f, playerCar.GasInterpolation * Time.deltaTime);
            playerCar.BrakeInput = Mathf.Lerp(playerCar.BrakeInput, !brake ? 0f : 1f, playerCar.BrakeInterpolation * Time.deltaTime);
            playerCar.HandbrakeInput = Mathf.Lerp(playerCar.HandbrakeInput, !overallHandbrake ? 0f : 1f, playerCar.BrakeInterpolation * Time.deltaTime);

            float steering = 0f;

            // Left wins when both keys are held, so steering is always -1, 0 or 1.
            if (InputWrapper.Instance.Left)
            {
                steering--;
            }
            else if (InputWrapper.Instance.Right)
            {
                steering++;
            }

            //HANDBRAKE
            if ((steering > 0.1f || steering < -0.1f) &&
                playerCar.CarController.speed > playerCar.HandbrakeSteeringSpeedLimit)
            {
                handbrakeSteering += Time.deltaTime;
            }
            else
            {
                handbrakeSteering = 0f;
            }

            // Past the time limit, handbrake is forced this frame and the timer drops by a fifth
            // of the limit, repeating pulses every limit/5 seconds while steering continues.
            if (handbrakeSteering > playerCar.HandbrakeSteeringTimeLimit)
            {
                playerCar.HandbrakeInput = 1f;
                handbrakeSteering -= playerCar.HandbrakeSteeringTimeLimit / 5f;
            }

            steering = Mathf.Clamp(steering, -1f, 1f);
            playerCar.SteeringInput = Mathf.Lerp(playerCar.SteeringInput, steering, playerCar.SteeringInterpolation * Time.deltaTime);

            if (InputWrapper.Instance.Reset)
            {
                // Checked after the inputs are written, so respawn happens in the same call.
                playerCar.Respawn();
            }
        }
    }
}
