/*
 * Runs the level outro when the player's car enters this trigger during the Level state. On entry
 * it locks the car's controls, starts a coroutine that may move the first passenger out at a
 * marker, switches both menus to their outro screens and plays the Outro clip. While the state is
 * LevelOutro, Update bleeds off the car's speed.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Crossing.Levels.Traffic;
using Crossing.Cameras;
using Crossing.Levels.Pedestrians;
using Crossing.Interface;
using Crossing.Levels.Interface;
using Crossing.Effects;

namespace Crossing.Levels
{
    public class ScriptedSequenceOutro : MonoBehaviour
    {
        public Transform PlayerMarker;
        public float LeaveCarDelay = 1f;

        private Animator animator;

        private void Start()
        {
            animator = GetComponent<Animator>();
            animator.Play("Stop", 0, 0);
        }

        private void Update()
        {
            if (StateManager.Instance.State == State.LevelOutro)
            {
                // Scales by 0.7 per frame rather than per second, so the slowdown depends on frame
                // rate; for example, 10 m/s becomes about 3.4 m/s after three frames.
                PlayerCar.Instance.Rigidbody.velocity *= 0.7f;
            }
        }

        private void OnTriggerEnter(Collider collider)
        {
            var playerCar = collider.GetComponentInParent<PlayerCar>();

            if (!playerCar ||
                playerCar.Exploded ||
                playerCar.Exploding)
            {
                return;
            }

            if (StateManager.Instance.State != State.Level)
            {
                return;
            }

            Debug.Log("Started outro" + collider.gameObject.name, collider);

            playerCar.Controllable = false;

            StartCoroutine(PlayerLeaveCar());

            GameMenu.Instance.ChangeScreen<OutroWaitScreen>(true);
            LevelMenu.Instance.ChangeScreen<LevelOutroScreen>(true);

            animator.Play("Outro", 0, 0);
        }

        private void OnEnable()
        {
            // OnEnable can run before Start, so the Animator may not be cached yet.
            if (!animator)
            {
                animator = GetComponent<Animator>();
            }

            animator.Play("Stop", 0, 0);
        }

        private IEnumerator PlayerLeaveCar()
        {
            if (PlayerMarker)
            {
                yield return new WaitForSeconds(LeaveCarDelay);

                // The first passenger is treated as the player. Rotation and parent are set after
                // LeaveCar, so the player ends up facing the marker's way and attached to it.
                var player = PlayerCar.Instance.Passangers[0];
                player.LeaveCar(0f, PlayerMarker.position);

                EffectsFactory.SpawnPickup(PlayerMarker.position, default(Quaternion));
                player.transform.rotation = PlayerMarker.rotation;
                player.transform.parent = PlayerMarker;
            }
        }
    }
}
