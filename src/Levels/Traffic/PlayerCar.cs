/*
 * Drives the player's car. Awake registers a static Instance, configures the car controller and
 * picks a control scheme from the input setting. Start fits the configured attachments and ends
 * the game when the car starts exploding in a level. Update handles camera and pause input,
 * fuel-out and idle-despawn game overs, and the forward block check. Control applies player input
 * only during the Level state, plus mid-air self-righting torque and ground downforce. Respawn
 * moves the car through the Teleport coroutine, which keeps attachments from breaking off during
 * the jump. Collisions with pedestrians or police cars can trigger slow motion and a score photo.
 */
using Crossing.Cameras;
using Crossing.Interface;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Crossing.Levels.Traffic {

    public class PlayerCar : Car {
        [Header("PlayerCar: Blocking")]
        public bool IsBlocked;
        public LayerMask BlockLayers;
        public float BlockDistance;

        [Header("PlayerCar: Input")]
        public bool Controllable;
        public float GasInterpolation;
        public float BrakeInterpolation;
        public float SteeringInterpolation;
        public float HandbrakeSteeringTimeLimit = .4f;
        public float HandbrakeSteeringSpeedLimit = 70;
        public float RollSpeed;
        public float PitchSpeed;

        [Header("PlayerCar: Balance")]
        public bool Balance;
        /// <summary>
        /// Torque per degree of tilt, applied as a velocity change, so the car's mass does not
        /// scale it.
        /// </summary>
        public float MaxBalanceTorquePerDegree;
        /// <summary>
        /// Dead zone in degrees; smaller roll or pitch offsets get no balancing torque.
        /// </summary>
        public float MinBalanceOffset;

        [Header("PlayerCar: Downforce")]
        public float Downforce;

        [Header("PlayerCar: Slomo")]
        public float SlomoPedestrianChance = .05f;
        public float SlomoPedestrianTimeScale = .2f;
        public float SlomoPedestrianDuration = 2f;
        public float SlomoPedestrianMinSpeed = 20;

        [Header("PlayerCar: Despawn")]
        public bool Despawned;
        /// <summary>
        /// Seconds without movement during the Level state before the car despawns.
        /// </summary>
        public float IdleDespawnTime;
        [HideInInspector]
        public Collider[] Colliders;

        /// <summary>
        /// Initialised in Awake, so Respawn is also refused for the first 5 seconds after spawning.
        /// </summary>
        private float lastRespawnTime;
        private float lastMoveTime;
        private Vector3 lastPosition;
        /// <summary>
        /// position holds this frame's position and lastPosition the previous frame's, for the idle
        /// check.
        /// </summary>
        private Vector3 position;

        /// <summary>
        /// Set in Awake and cleared in OnDestroy only if it still points at this car.
        /// </summary>
        public static PlayerCar Instance;

        private Abilities.Ability ability;
        private Controls.CarControls controls;

        protected override void Awake() {
            base.Awake();
            Instance = this;
            lastMoveTime = Time.time;
            lastRespawnTime = Time.time;

            CarController.AIController = true;
            CarController.AutoReset = true;

            Colliders = GetComponentsInChildren<Collider>();

            ability = GetComponent<Abilities.Ability>();

            if (Application.isMobilePlatform) {
                CarController.useDamage = false;
            }

            // One control scheme per input type. Control calls it every step while Controllable is
            // true.
            if (Settings.Values.InputType == InputType.Touch) {
                controls = new Controls.RacingTouchControls();
            } else if (Settings.Values.InputType == InputType.Gyro) {
                controls = new Controls.RacingGyroControls();
            } else if (Settings.Values.InputType == InputType.Keyboard) {
                controls = new Controls.RacingKeyControls();
            }
        }

        protected override void Start() {
            base.Start();

            if (Setup.LevelConfigurator.Instance) {
                foreach (System.Collections.Generic.KeyValuePair<Attachments.AttachmentSlot, Attachments.Attachment> attachment in Setup.LevelConfigurator.Instance.Attachments) {
                    CreateAttachment(attachment.Key, attachment.Value);
                }
            }

            // The game over is raised only while the level is actually running.
            OnBeginExploding.AddListener(() => {
                if (StateManager.Instance.State == State.Level) {
                    GameMenu.Instance.GameOver("Wasted");
                }
            });
        }

        protected override void Update() {
            base.Update();

            if (InputWrapper.Instance.Camera) {
                CrossingCamera.Instance.ChangePosition(Cameras.CameraPosition.CameraPositionGroup.CarIngame, false);
            }

            if (InputWrapper.Instance.Quit && GameMenu.Instance.CurrentScreen is GameScreen) {
                GameMenu.Instance.ChangeScreen<PauseScreen>();
            }

            // Fuel ends the game only for cars with a positive MaxFuel, so cars with no fuel limit
            // never run dry.
            if (Fuel <= 0 && MaxFuel > 0 && GameMenu.Instance.CurrentScreen is GameScreen) {
                GameMenu.Instance.GameOver("Out of fuel");
            }

            if (Application.isEditor && Input.GetKeyDown(KeyCode.G)) {
                ExplodeDamageLimit = float.PositiveInfinity;
            }

            Ray ray = new Ray(CarController.COM.transform.position, transform.forward);
            RaycastHit hit;
            IsBlocked = Physics.Raycast(ray, out hit, BlockDistance, BlockLayers);

            lastPosition = position;
            position = transform.position;
            // Movement below 1 mm per frame (squared threshold 1e-6) counts as idle; outside the
            // Level state the car is held still, so that time does not count.
            if ((lastPosition - position).sqrMagnitude > 0.000001f || StateManager.Instance.State != State.Level) {
                lastMoveTime = Time.time;
            }

            // Example: with IdleDespawnTime 10, standing still for more than 10 s of Level time
            // despawns the car. Despawn is then reached every frame, but the Despawned flag keeps
            // the game over to one.
            if ((Time.time - lastMoveTime) > IdleDespawnTime) {
                Despawn();
            }
        }

        protected override void Control() {
            base.Control();

            // During the intro the car is held in place with full brakes and no steering.
            if (StateManager.Instance.State == State.LevelIntro) {
                CarController.reversing = false;
                GasInput = 0f;
                BrakeInput = 1f;
                HandbrakeInput = 1f;
                SteeringInput = 0f;
                return;
            }

            // The same hold applies after despawning, while exploding, or in any state other than
            // Level. The balance and downforce code below then does not run.
            if (Despawned || Exploding || StateManager.Instance.State != State.Level) {
                CarController.reversing = false;
                GasInput = 0f;
                BrakeInput = 1f;
                HandbrakeInput = 1f;
                SteeringInput = 0f;
                return;
            }

            if (Controllable) {
                controls.Control();
            }

            RaycastHit hit;
            Vector3 normal = Vector3.up;
            // The ground normal comes from a 2 m downward ray. If no ground is hit, it defaults to
            // world up, so balance then levels the car to the horizon.
            if (Physics.Raycast(transform.position, Vector3.down, out hit, 2f, GroundLayers)) {
                normal = hit.normal;
            }

            // In the air, the ground normal is expressed in the car's local frame. Its z and x
            // components give the tilt toward the ground plane, as roll and pitch angles.
            if (Balance && InAir) {
                Vector3 localNormal = transform.InverseTransformDirection(normal);
                float rollRad = Mathf.Asin(localNormal.z);
                float rollDeg = rollRad * Mathf.Rad2Deg;
                // Example: MinBalanceOffset 2 ignores a 1.5° roll. A 10° roll with
                // MaxBalanceTorquePerDegree 0.05 gives a 0.5 angular velocity change.
                if (Mathf.Abs(rollDeg) < MinBalanceOffset) {
                    rollDeg = 0;
                }

                float pitchRad = Mathf.Asin(localNormal.x);
                float pitchDeg = -pitchRad * Mathf.Rad2Deg;
                if (Mathf.Abs(pitchDeg) < MinBalanceOffset) {
                    pitchDeg = 0;
                }

                float roll = rollDeg * MaxBalanceTorquePerDegree;
                // Asin yields NaN for inputs just outside [-1, 1]. A NaN torque would corrupt the
                // rigidbody, so it becomes 0.
                if (float.IsNaN(roll)) {
                    roll = 0;
                }

                float pitch = pitchDeg * MaxBalanceTorquePerDegree;
                if (float.IsNaN(pitch)) {
                    pitch = 0;
                }

                // The roll term turns about the local x axis and the pitch term about the local z
                // axis, both as a velocity change every control step.
                Rigidbody.AddRelativeTorque(roll, 0, pitch, ForceMode.VelocityChange);
            }

            if (Downforce > 0f && !InAir) {
                // Downforce pushes into the ground surface along the negative normal, not straight
                // down, and only while grounded.
                Rigidbody.AddForce(-normal * Downforce, ForceMode.VelocityChange);
            }
        }

        public override void Despawn() {
            base.Despawn();

            // Only the first despawn sets the flag and raises the game over, and only if the game
            // screen is showing.
            if (!Despawned) {
                Despawned = true;
                if (GameMenu.Instance.CurrentScreen is GameScreen) {
                    GameMenu.Instance.GameOver("Coward");
                }
            }
        }

        /// <summary>
        /// Coroutine that moves the car without tearing off its attachments. It stores each joint's
        /// break force and torque, makes them infinite and disables the attachment colliders. It
        /// then waits a physics step, moves the car and zeroes its velocities, waits another step,
        /// and restores the stored limits and colliders. It does nothing while exploding or outside
        /// the Level state.
        /// </summary>
        public IEnumerator Teleport(Vector3 position, Quaternion rotation) {
            if (Exploding || Exploded || (StateManager.Instance.State != State.Level)) {
                yield break;
            }

            List<Attachments.Attachment> attachments = new List<Attachments.Attachment>();
            foreach (KeyValuePair<Attachments.AttachmentSlot, Attachments.Attachment> attachment in Attachments) {
                attachments.Add(attachment.Value);
            }
            // The arrays are index-aligned with the attachments list. Entries skipped for a
            // missing joint are also skipped when restoring.
            float[] breakForces = new float[attachments.Count];
            float[] breakTorques = new float[attachments.Count];

            for (int i = 0; i < attachments.Count; i++) {
                if (!attachments[i] || !attachments[i].Joint) {
                    continue;
                }
                breakForces[i] = attachments[i].Joint.breakForce;
                breakTorques[i] = attachments[i].Joint.breakTorque;
                attachments[i].Joint.breakForce = float.PositiveInfinity;
                attachments[i].Joint.breakTorque = float.PositiveInfinity;
                attachments[i].DisableColliders();
            }

            yield return new WaitForFixedUpdate();

            Rigidbody.MovePosition(position);
            Rigidbody.MoveRotation(rotation);
            Rigidbody.velocity = Vector3.zero;
            Rigidbody.angularVelocity = Vector3.zero;

            // Limits and colliders come back only after a physics step has run at the new pose.
            yield return new WaitForFixedUpdate();

            for (int i = 0; i < attachments.Count; i++) {
                if (!attachments[i] || !attachments[i].Joint) {
                    continue;
                }
                attachments[i].Joint.breakForce = breakForces[i];
                attachments[i].Joint.breakTorque = breakTorques[i];
                attachments[i].EnableColliders();
            }
        }

        /// <summary>
        /// Keeps every attachment joint unbreakable for the given number of seconds, then restores
        /// its stored limits. Unlike Teleport, it leaves colliders enabled. Attachments destroyed
        /// in the meantime are skipped when restoring.
        /// </summary>
        public IEnumerator MakeAttachmentsUnbreakable(float time) {
            List<Attachments.Attachment> attachments = new List<Attachments.Attachment>();
            foreach (KeyValuePair<Attachments.AttachmentSlot, Attachments.Attachment> attachment in Attachments) {
                attachments.Add(attachment.Value);
            }
            float[] attachmentBreakForce = new float[attachments.Count];
            float[] attachmentBreakTorque = new float[attachments.Count];

            for (int i = 0; i < attachments.Count; i++) {
                attachmentBreakForce[i] = attachments[i].Joint.breakForce;
                attachmentBreakTorque[i] = attachments[i].Joint.breakTorque;
                attachments[i].Joint.breakForce = float.PositiveInfinity;
                attachments[i].Joint.breakTorque = float.PositiveInfinity;
            }

            yield return new WaitForSeconds(time);

            for (int i = 0; i < attachments.Count; i++) {
                if (!attachments[i]) {
                    continue;
                }
                attachments[i].Joint.breakForce = attachmentBreakForce[i];
                attachments[i].Joint.breakTorque = attachmentBreakTorque[i];
            }
        }

        public void Respawn() {
            if (Exploding || Exploded || (StateManager.Instance.State != State.Level)) {
                return;
            }

            // Cooldown of 5 s. A respawn at t = 12 blocks further calls until t = 17.
            if ((Time.time - lastRespawnTime) < 5) {
                return;
            }
            lastRespawnTime = Time.time;

            if (TrafficController.Instance) {
                Vector3 splinePoint;
                Vector3 splineDirection;
                // Snaps to the nearest traffic spline point within 30 units. The car is placed 3
                // units above it and keeps only its yaw, so it lands upright facing its previous
                // heading.
                TrafficSpline spline = TrafficController.Instance.NearestSpline(transform.position, 30, out splinePoint, out splineDirection);
                if (spline) {
                    StartCoroutine(Teleport(splinePoint + Vector3.up * 3f, Quaternion.AngleAxis(transform.eulerAngles.y, Vector3.up)));
                    return;
                }
            }

            // With no traffic controller or no spline in range, the car is lifted 3 units in place
            // and set upright.
            StartCoroutine(Teleport(transform.position + Vector3.up * 3f, Quaternion.AngleAxis(transform.eulerAngles.y, Vector3.up)));
        }

        protected override void OnCollisionEnter(Collision collision) {
            base.OnCollisionEnter(collision);

            Pedestrians.Pedestrian pedestrian = collision.collider.GetComponentInParent<Pedestrians.Pedestrian>();
            Pedestrians.Police policePedestrian = collision.collider.GetComponentInParent<Pedestrians.Police>();
            if (pedestrian && !pedestrian.Dead) {
                // Slow motion on a living pedestrian happens with probability
                // SlomoPedestrianChance, or always for a police pedestrian. It also needs the
                // speed to exceed SlomoPedestrianMinSpeed. The score event carries 0 points and
                // saves a 3 s recording.
                if (Random.value < SlomoPedestrianChance || policePedestrian) {
                    if (CarController.speed > SlomoPedestrianMinSpeed) {
                        TimeManager.Instance.Set(SlomoPedestrianTimeScale, SlomoPedestrianDuration);
                        ScoreEvent scoreEvent = new ScoreEvent(transform.position, 0, "Roadkill");
                        LevelScore.Instance.AddTemp(scoreEvent, true);
                        Utility.PhotoAlbum.Instance.SaveRecording(scoreEvent, 3f);
                    }
                }
            }

            PoliceCar policeCar = collision.collider.GetComponentInParent<PoliceCar>();
            // Hitting any police car that has not exploded always triggers slow motion, with no
            // speed requirement.
            if (policeCar && !policeCar.Exploded) {
                TimeManager.Instance.Set(SlomoPedestrianTimeScale, SlomoPedestrianDuration);
                ScoreEvent scoreEvent = new ScoreEvent(transform.position, 0, "Police Paint");
                LevelScore.Instance.AddTemp(scoreEvent, true);
                Utility.PhotoAlbum.Instance.SaveRecording(scoreEvent, 3f);
            }
        }

        private void OnDestroy() {
            if (Instance == this) {
                Instance = null;
            }
        }
    }
}
