/*
 * Maps the gas and brake buttons plus sideways device tilt onto the player car's inputs each call,
 * smoothing every value with its own interpolation rate. It also reverses at low speed and forces
 * brief handbrake pulses during sustained fast steering.
 */
using Crossing.Interface;
using UnityEngine;

namespace Crossing.Levels.Traffic.Controls
{
    public class RacingGyroControls : CarControls
    {
        /// <summary>
        /// Seconds of continuous steering above the speed limit, reduced after each handbrake
        /// pulse.
        /// </summary>
        private float handbrakeSteering;

        public RacingGyroControls()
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

            // Simple controls drive forward automatically, braking only when the car is blocked or
            // the brake button is held.
            if (Settings.Values.SimpleControls)
            {
                brake = playerCar.IsBlocked || ControlButton.Brake;
                gas = !brake;
            }

            // The gear changes only below speed 5, so the car keeps its direction at speed.
            if (playerCar.CarController.speed < 5f)
            {
                playerCar.CarController.reversing = brake && !gas;
            }

            bool overallHandbrake = false;
            if (playerCar.CarController.reversing)
            {
                // Pressing gas while reversing pulls the handbrake instead.
                if (gas)
                {
                    overallHandbrake = true;
                }
            }

            // Each input moves toward 0 or 1 by a fraction of the gap set by the rate times the
            // frame time.
            playerCar.GasInput = Mathf.Lerp(playerCar.GasInput, !gas ? 0f : 1f, playerCar.GasInterpolation * Time.deltaTime);
            playerCar.BrakeInput = Mathf.Lerp(playerCar.BrakeInput, !brake ? 0f : 1f, playerCar.BrakeInterpolation * Time.deltaTime);
            playerCar.HandbrakeInput = Mathf.Lerp(playerCar.HandbrakeInput, !overallHandbrake ? 0f : 1f, playerCar.BrakeInterpolation * Time.deltaTime);

            float fullLockTilt = 0.4f;
            // A tilt of 0.4 gives full lock. For example, x = 0.2 maps to 0.5 steering, and x =
            // 0.6 clamps to 1.
            float gyroAccelerationX = Mathf.Clamp(Input.acceleration.x / fullLockTilt, -1f, 1f);

            //HANDBRAKE
            if ((gyroAccelerationX > 0.1f || gyroAccelerationX < -0.1f) &&
                playerCar.CarController.speed > playerCar.HandbrakeSteeringSpeedLimit)
            {
                handbrakeSteering += Time.deltaTime;
            }
            else
            {
                handbrakeSteering = 0f;
            }

            // Once steering has lasted past the time limit, handbrake is forced for this frame.
            // The timer then drops by a fifth of the limit, so with a 1 s limit pulses repeat
            // every 0.2 s.
            if (handbrakeSteering > playerCar.HandbrakeSteeringTimeLimit)
            {
                playerCar.HandbrakeInput = 1f;
                handbrakeSteering -= playerCar.HandbrakeSteeringTimeLimit / 5f;
            }

            //TILT LEFT-RIGHT
            gyroAccelerationX = Mathf.Clamp(gyroAccelerationX, -1f, 1f);
            playerCar.SteeringInput = Mathf.Lerp(playerCar.SteeringInput, gyroAccelerationX, playerCar.SteeringInterpolation * Time.deltaTime);
        }
    }
}
