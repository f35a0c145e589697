using Crossing.Interface;
using UnityEngine;

namespace Crossing.Levels.Traffic.Controls
{
    /// <summary>
    /// Touch-button steering; the right side of the joystick takes priority over the left.
    /// </summary>
    public class RacingTouchControls : CarControls
    {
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

            // Reverse state can change only below a speed of 5.
            if (playerCar.CarController.speed < 5f)
            {
                playerCar.CarController.reversing = brake && !gas;
            }

            bool overallHanbrake = false;
            if (playerCar.CarController.reversing)
            {
                if (gas)
                {
                    overallHanbrake = true;
                }
            }

            playerCar.GasInput = Mathf.Lerp(playerCar.GasInput, !gas ? 0f : 1f, playerCar.GasInterpolation * Time.deltaTime);
            playerCar.BrakeInput = Mathf.Lerp(playerCar.BrakeInput, !brake ? 0f : 1f, playerCar.BrakeInterpolation * Time.deltaTime);
            playerCar.HandbrakeInput = Mathf.Lerp(playerCar.HandbrakeInput, !overallHanbrake ? 0f : 1f, playerCar.BrakeInterpolation * Time.deltaTime);

            float accelX = 0f;

            if (HorizontalJoystick.Instance && HorizontalJoystick.Instance.Right)
            {
                accelX++;
            }
            else if (HorizontalJoystick.Instance && HorizontalJoystick.Instance.Left)
            {
                accelX--;
            }

            //HANDBRAKE
            if ((accelX > 0.1f || accelX < -0.1f) &&
                playerCar.CarController.speed > playerCar.HandbrakeSteeringSpeedLimit)
            {
                handbrakeSteering += Time.deltaTime;
            }
            else
            {
                handbrakeSteering = 0f;
            }

            if (handbrakeSteering > playerCar.HandbrakeSteeringTimeLimit)
            {
                playerCar.HandbrakeInput = 1f;
                // Steps the timer back a fifth of the limit so pulses repeat while steering is
                // held.
                handbrakeSteering -= playerCar.HandbrakeSteeringTimeLimit / 5f;
            }

            accelX = Mathf.Clamp(accelX, -1f, 1f);
            playerCar.SteeringInput = Mathf.Lerp(playerCar.SteeringInput, accelX, playerCar.SteeringInterpolation * Time.deltaTime);
        }
    }
}
