/*
 * Showroom car for menus. It is always held with brakes, gathers its AttachmentPosition children
 * on Awake, and on each Update looks up its store entry until one is found. The found entry's name
 * and description replace the car's own Name and Description.
 */
using Crossing.Levels.Traffic.Attachments;
using Crossing.Services;
using System.Collections.Generic;
using UnityEngine;

namespace Crossing.Levels.Traffic {

    public class PlayerMenuCar : Car {

        [Header("PlayerMenuCar: Debug")]
        public bool Copy;
        /// <summary>
        /// Set by PlayerMenuSpawn from the spawn point's AttachmentSpawn flag.
        /// </summary>
        public bool AttachmentCar;
        [Header("PlayerMenuCar: Service")]
        public string StoreItemId;
        public StoreItem StoreItem;
        private List<AttachmentPosition> attachmentPositions = new List<AttachmentPosition>();

        protected override void Awake() {
            base.Awake();

            attachmentPositions.AddRange(GetComponentsInChildren<AttachmentPosition>());
        }

        protected override void Start() {
            base.Start();
        }

        protected override void Update() {
            base.Update();

            // The lookup repeats every frame while no item has been found and the store service is
            // active. Once an item with a non-empty ID is found, polling stops.
            if (StoreItem == null || string.IsNullOrEmpty(StoreItem.ID)) {
                if (ServiceManager.Instance.StoreService != null && ServiceManager.Instance.StoreService.IsActive()) {
                    List<StoreItem> storeItems = ServiceManager.Instance.StoreService.GetStoreItems();
                    StoreItem = storeItems.Find(i => { return i.ID == StoreItemId; });
                    if (StoreItem != null) {
                        Name = StoreItem.Name;
                        Description = StoreItem.Description;
                    }
                }
            }
        }

        protected override void Control() {
            base.Control();

            BrakeInput = 1f;
            HandbrakeInput = 1f;
        }
    }
}
