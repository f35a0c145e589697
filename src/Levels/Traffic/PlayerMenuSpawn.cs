/*
 * Spawn points in the menu scene that each show a live copy of the configured player car. All
 * enabled points are tracked in a static list so SpawnCar can replace the car on every point at
 * once. On Start, a point finds the original scene car whose name matches the configured player
 * car and spawns a copy of it. Spawning destroys the previous copy and its attachments,
 * instantiates a child copy, fits the configured attachments and finally gives the car a small
 * hop.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Crossing.Levels.Setup;

namespace Crossing.Levels.Traffic {

    public class PlayerMenuSpawn : MonoBehaviour {
        /// <summary>
        /// Created lazily by the first Awake. Points add themselves once and remove themselves in
        /// OnDestroy.
        /// </summary>
        public static List<PlayerMenuSpawn> Instances;
        public bool AttachmentSpawn;
        public bool LevelSpawn;
        public PlayerMenuCar Car;

        private void Awake() {
            if (Instances == null) {
                Instances = new List<PlayerMenuSpawn>();
            }
            if (!Instances.Contains(this)) {
                Instances.Add(this);
            }
        }

        private void Start() {
            List<PlayerMenuCar> playerCars = new List<PlayerMenuCar>(FindObjectsOfType<PlayerMenuCar>());
            // Copies are removed so only the original cars are candidates. The match is by display
            // name; with no match, no car is shown.
            playerCars.RemoveAll(mc => mc.Copy);
            // Match is by display name; with no match no car is shown.
            PlayerMenuCar playerCar = playerCars.Find(mc => mc.Name == LevelConfigurator.Instance.PlayerCar.Name);
            if (playerCar) {
                StartCoroutine(SpawnCarSequence(playerCar));
            }
        }

        private void OnDestroy() {
            Instances.Remove(this);
        }

        public static void SpawnCar(PlayerMenuCar car) {
            foreach (PlayerMenuSpawn instance in Instances) {
                instance.StartCoroutine(instance.SpawnCarSequence(car));
            }
        }

        private IEnumerator SpawnCarSequence(PlayerMenuCar car) {
            if (Car) {
                // Configured attachments are detached from the old copy and destroyed explicitly,
                // in addition to destroying the car object.
                foreach (var item in LevelConfigurator.Instance.Attachments) {
                    Attachments.Attachment attachment = Car.DetachAttachment(item.Key);
                    if (attachment) {
                        Destroy(attachment.gameObject);
                    }
                }
                Destroy(Car.gameObject);
            }

            GameObject go = GameObject.Instantiate(car.gameObject, transform.position, transform.rotation, transform);
            Car = go.GetComponent<PlayerMenuCar>();
            // Marking the clone as a copy keeps it out of later Start searches, so copies are
            // never copied again.
            Car.Copy = true;
            Car.AttachmentCar = this.AttachmentSpawn;

            // Attachments are added only at the end of the frame the copy was created in.
            yield return new WaitForEndOfFrame();

            foreach (KeyValuePair<Attachments.AttachmentSlot, Attachments.Attachment> attachment in LevelConfigurator.Instance.Attachments) {
                Car.CreateAttachment(attachment.Key, attachment.Value);
            }

            yield return new WaitForSeconds(1f);

            // An upward velocity change of 2 applied one unit ahead of the car's origin gives a
            // short nose-up hop.
            Car.Rigidbody.AddForceAtPosition(Vector3.up * 2f, Car.transform.position + Car.transform.forward, ForceMode.VelocityChange);
        }

        public void SpawnAttachment(Attachments.AttachmentSlot slot, GameObject attachment) {
            StartCoroutine(SpawnAttachmentSequence(slot, attachment));
        }

        private IEnumerator SpawnAttachmentSequence(Attachments.AttachmentSlot slot, GameObject attachment) {
            yield return new WaitForEndOfFrame();
        }
    }
}
