/*
 * Maps on-screen gas and brake buttons and a horizontal joystick onto the player car's inputs,
 * smoothing each value. It also handles low-speed reversing and forced handbrake pulses during
 * sustained fast steering.
 */
using Crossing.Interface;
using UnityEngine;

namespace Crossing.Levels.Traffic.Controls
{
    public class RacingTouchControls : CarControls
    {
        /// <summary>
        /// Seconds of continuous steering above the speed limit, reduced after each handbrake
        /// pulse.
        /// </summary>
        private float handbrakeSteering;

        public RacingTouchControls()
        {

        }

        public override void Control()
        {
            PlayerCar playerCar = PlayerCar.Instance;

            if (!playerCar)
            {
                return;
            }

            bool gas = ControlButton.Gas;
            bool brake = ControlButton.Brake;

            // The direction can change only below speed 5.
            if (playerCar.CarController.speed < 5f)
            {
                playerCar.CarController.reversing = brake && !gas;
            }

            bool overallHandbrake = false;
            if (playerCar.CarController.reversing)
            {
                // Gas while reversing turns into handbrake input.
                if (gas)
                {
                    overallHandbrake = true;
                }
            }

            playerCar.GasInput = Mathf.Lerp(playerCar.GasInput, !gas ? 0f : 1f, playerCar.GasInterpolation * Time.deltaTime);
            playerCar.BrakeInput = Mathf.Lerp(playerCar.BrakeInput, !brake ? 0f : 1f, playerCar.BrakeInterpolation * Time.deltaTime);
            playerCar.HandbrakeInput = Mathf.Lerp(playerCar.HandbrakeInput, !overallHandbrake ? 0f : 1f, playerCar.BrakeInterpolation * Time.deltaTime);

            float steering = 0f;

            // Right wins when both are reported. A missing joystick leaves steering at 0, which
            // eases the wheel back to centre.
            if (HorizontalJoystick.Instance && HorizontalJoystick.Instance.Right)
            {
                steering++;
            }
            else if (HorizontalJoystick.Instance && HorizontalJoystick.Instance.Left)
            {
                steering--;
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

            // Past the time limit, handbrake is forced for this frame and the timer drops by a
            // fifth of the limit, so pulses repeat while steering is held.
            if (handbrakeSteering > playerCar.HandbrakeSteeringTimeLimit)
            {
                playerCar.HandbrakeInput = 1f;
                handbrakeSteering -= playerCar.HandbrakeSteeringTimeLimit / 5f;
            }

            steering = Mathf.Clamp(steering, -1f, 1f);
            playerCar.SteeringInput = Mathf.Lerp(playerCar.SteeringInput, steering, playerCar.SteeringInterpolation * Time.deltaTime);
        }
    }
}
