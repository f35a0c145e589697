/*
 * Makes the pedestrian on the same GameObject vanish when the state manager enters the Level
 * state, spawning a pickup effect at its head first. The listener is added in Start and removed in
 * OnDestroy.
 */
using UnityEngine;

using Crossing.Effects;

namespace Crossing.Levels.Pedestrians
{
    public class DissapearOnLevelEnter : MonoBehaviour
    {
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

            // Skipped when Start found no Pedestrian component on this GameObject.
            if (pedestrian)
            {
                EffectsFactory.SpawnPickup(pedestrian.Head.position, default(Quaternion));
                pedestrian.Dissappear();
            }
        }

        private void OnDestroy()
        {
            StateManager.Instance.OnEnter.RemoveListener(OnLevelEnter);
        }
    }
}
