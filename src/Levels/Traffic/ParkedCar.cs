/*
 * Traffic car that always holds brake and handbrake fully on. On Awake it joins the police
 * controller's PoliceCars list when its own layer is in the controller's police layer mask.
 */
using UnityEngine;

namespace Crossing.Levels.Traffic {
    public class ParkedCar : TrafficCar {
        protected override void Awake() {
            base.Awake();

            int carLayerMask = 1 << gameObject.layer;
            if (PoliceController.Instance && (PoliceController.Instance.PoliceLayers & carLayerMask) == carLayerMask) {
                PoliceController.Instance.PoliceCars.Add(this);
            }
        }

        protected override void Control() {
            base.Control();

            BrakeInput = 1f;
            HandbrakeInput = 1f;
        }
    }
}
