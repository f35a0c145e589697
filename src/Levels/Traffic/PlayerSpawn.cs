/*
 * Creates the configured player car at this transform when the level starts, parented to Parent or
 * else to this object's parent. When the state changes from LevelIntro to Level, two coroutines
 * start together. One waits Delay seconds, lifts the car, keeps its attachments unbreakable for 1
 * s and launches it with an impulse. The other holds full gas with player input disabled for
 * ControllableDelay seconds. The state listener is added in Start and removed in OnDestroy.
 */
using Crossing.Levels.Setup;
using FullInspector;
using System.Collections;
using UnityEngine;

namespace Crossing.Levels.Traffic {

    public class PlayerSpawn : BaseBehavior {
        public Transform Parent;
        public float Delay;
        public float ControllableDelay;
        public float StartingImpulse;

        private PlayerCar playerCar;
        private bool started;
        public float UpOffset = 0.5f;

        protected override void Awake() {
            base.Awake();
        }

        private void Start() {
            StateManager.Instance.OnChange.AddListener(OnStateChange);
            StartCoroutine(Spawn());
        }

        private IEnumerator Spawn() {
            if (LevelConfigurator.Instance && LevelConfigurator.Instance.PlayerCar) {
                GameObject prefab = LevelConfigurator.Instance.PlayerCar.gameObject;
                GameObject instance = GameObject.Instantiate(prefab);
                playerCar = instance.GetComponent<PlayerCar>();
                // Instantiate appends "(Clone)" to the name; copying the prefab name removes that
                // suffix.
                playerCar.name = prefab.name;

                Transform parent = Parent;
                if (!parent) {
                    parent = transform.parent;
                }
                playerCar.transform.parent = parent;
                playerCar.transform.position = transform.position;
                playerCar.transform.rotation = transform.rotation;
            }
            yield break;
        }

        private IEnumerator Speed() {
            yield return new WaitForSeconds(Delay);

            started = true;
            // The lift by UpOffset happens just before the impulse, so the launch starts clear of
            // the ground.
            playerCar.transform.position += (Vector3.up * UpOffset);
            StartCoroutine(playerCar.MakeAttachmentsUnbreakable(1f));
            // An Impulse force depends on the car's mass, unlike the velocity changes used
            // elsewhere.
            playerCar.Rigidbody.AddForce(transform.forward * StartingImpulse, ForceMode.Impulse);
        }

        private IEnumerator Controls() {
            playerCar.Controllable = false;

            float startTime = Time.time;
            // With Controllable false, PlayerCar.Control skips the player controls, so these
            // values are rewritten every frame until the delay ends.
            while ((Time.time - startTime) < ControllableDelay) {
                playerCar.GasInput = 1f;
                playerCar.BrakeInput = 0f;
                playerCar.HandbrakeInput = 0f;
                yield return null;
            }

            playerCar.Controllable = true;
        }

        private void OnStateChange(State from, State to) {
            // Only the LevelIntro to Level transition starts the launch; other state changes are
            // ignored.
            if (from != State.LevelIntro || to != State.Level) return;
            StartCoroutine(Speed());
            StartCoroutine(Controls());
        }

        private void OnDestroy() {
            StateManager.Instance.OnChange.RemoveListener(OnStateChange);
        }
    }
}
