/*
 * When the state manager enters the Level state, puts the pedestrian on the same GameObject into
 * the player's car. The listener is added in Start and removed in OnDestroy.
 */
using UnityEngine;

using Crossing.Levels.Traffic;

namespace Crossing.Levels.Pedestrians
{
    public class EnterCarOnLevelEnter : MonoBehaviour
    {
        public bool Speak = true;

        private Pedestrian pedestrian;

        private void Start()
        {
            pedestrian = GetComponent<Pedestrian>();
            StateManager.Instance.OnEnter.AddListener(OnLevelEnter, true);
        }

        private void OnLevelEnter(State state)
        {
            if (state != State.Level)
            {
                return;
            }

            if (pedestrian)
            {
                // Set before EnterCar, so the pedestrian already carries this component's Speak
                // setting when it boards.
                pedestrian.Speaks = Speak;
                pedestrian.EnterCar(PlayerCar.Instance);
            }
        }

        private void OnDestroy()
        {
            StateManager.Instance.OnEnter.RemoveListener(OnLevelEnter);
        }
    }
}
