/*
 * Base MonoBehaviour for cars. Awake caches sibling and child components and spawns any passenger
 * prefabs. Each frame, Update takes input from the subclass Control hook, or zeroes it while
 * exploding, then burns fuel, copies the inputs into the RCCCarControllerV2, runs the out-of-zone
 * despawn clock and checks whether the car is airborne. Collisions go through OnCollisionEnter,
 * which turns impacts into Damage via AddDamage and fires effects, dialog and events. Once Damage
 * passes ExplodeDamageLimit, the Explode coroutine runs once, moving the car from Exploding to
 * Exploded. Passengers, spoken lines and jointed attachments are handled by their own methods over
 * the cached lists.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using cydarel.Utilities;
using FullInspector;
using Crossing.Effects;
using System;
using Crossing.Levels.Pedestrians;
using Crossing.Levels.Traffic.Attachments;

namespace Crossing.Levels.Traffic
{
    /// <summary>
    /// Base class for all cars used in game
    /// </summary>
    public abstract class Car : MonoBehaviour
    {
        [Header("Setup")]
        public string Name;
        public string Description;

        public bool StartSpawned;

        [Header("Despawn")]
        public float DespawnDuration;
        /// <summary>
        /// Starts the out-of-bounds clock even if the car has never been inside the Far zone.
        /// </summary>
        public bool ForcedDespawn;

        [Header("Fuel")]
        public float MaxFuel;

        public float Fuel;

        /// <summary>
        /// Target burn rate per second while gas or brake is above 0.1; the actual rate eases
        /// toward it.
        /// </summary>
        public float FuelConsumption;

        [FullInspector.InspectorCategory("Effects")]
        public LayerMask HitEffectLayers;

        [Header("Explosion")]
        public GameObject DestroyedPrefab;
        /// <summary>
        /// Damage must go strictly above this to explode; the default of infinity means never. Half
        /// of it is the threshold for the damage effect.
        /// </summary>
        public float ExplodeDamageLimit = float.PositiveInfinity;
        public float ExplodeChaos;
        public float ExplodeForce;
        public float ExplodeDamage;
        public float ExplodeRadius;

        public GameObject[] ExplosionPrefabs;
        public GameObject[] FirePrefabs;
        public GameObject[] SmokePrefabs;

        /// <summary>
        /// Bounds of the random wait between catching fire and the actual explosion.
        /// </summary>
        public float MinSmokeDuration;
        public float MaxSmokeDuration;

        /// <summary>
        /// Exploding covers the smoke wait inside Explode; Exploded is set only at its end. They
        /// are never both true.
        /// </summary>
        public bool Exploded;
        public bool Exploding;

        public bool DestroyOnExplosion;

        [Header("Damage")]
        public float Damage;
        public LayerMask DamageLayers;
        public GameObject[] DamagePrefabs;

        [Header("Bounce")]
        public float BounceForceMultiplyerOnCollision;
        public float BounceUpwardsForce = 2f;
        public LayerMask BounceLayers;

        [Header("Dialog")]
        public Color DialogColor;

        [Header("Input")]
        public float GasInput;
        public float BrakeInput;
        public float SteeringInput;
        public float HandbrakeInput;

        [Header("Attachments")]
        public AttachmentSlot[] AttachmentSlots;

        [Header("In Air")]
        public bool InAir;
        public LayerMask GroundLayers;
        /// <summary>
        /// Height above ground, measured from the controller's COM, beyond which InAir becomes
        /// true.
        /// </summary>
        public float InAirGroundDistance;

        [Header("Passangers")]
        public Vector3 DoorOffset;
        public LayerMask DoorLayers;

        /// <summary>
        /// Each is instantiated in Awake and told to enter this car.
        /// </summary>
        public Pedestrian[] PassangerPrefabs;

        [HideInInspector]
        public RCCCarControllerV2 CarController;
        [HideInInspector]
        public Rigidbody Rigidbody;
        [HideInInspector]
        protected DespawningObject Despawning;
        [HideInInspector]
        public LevelZoneRegisty Registry;
        [HideInInspector]
        public ScoreEventActor ScoreActor;
        [HideInInspector]
        public List<AttachmentPosition> AttachmentPositions = new List<AttachmentPosition>();
        [HideInInspector]
        public Dictionary<AttachmentSlot, Attachment> Attachments = new Dictionary<AttachmentSlot, Attachment>();

        [HideInInspector]
        public List<Pedestrian> Passangers;

        /// <summary>
        /// Picks the passenger with the highest SpeakingPriority. On ties the earlier entry wins,
        /// and it returns null when there are no passengers. It rescans the list on every read.
        /// </summary>
        public Pedestrian SpeakingPassanger
        {
            get
            {
                if (Passangers.Count <= 0)
                {
                    return null;
                }

                Pedestrian speaker = Passangers[0];

                foreach (Pedestrian pedestrian in Passangers)
                {
                    if (pedestrian.SpeakingPriority > speaker.SpeakingPriority)
                    {
                        speaker = pedestrian;
                    }
                }

                return speaker;
            }
        }

        /// <summary>
        /// Empty arrays mean no hit or explode lines are ever spoken.
        /// </summary>
        public string[] HitLines = new string[0];
        public string[] ExplodeLines = new string[0];

        public SafeEvent OnBeginExploding = new SafeEvent();
        public SafeEvent OnExplode = new SafeEvent();

        public SafeEvent<Collision> OnCollision = new SafeEvent<Collision>();
        public SafeEvent<float> OnDamage = new SafeEvent<float>();

        /// <summary>
        /// Last Time.time at which the controller reported a speed above 1.
        /// </summary>
        protected float lastSpeedTime;

        public bool Visible
        {
            get
            {
                // False when no DespawningObject was found in Awake.
                return Despawning && Despawning.Visible;
            }
        }

        /// <summary>
        /// Holds at most one damage effect; the null check in AddDamage stops a second one from
        /// spawning.
        /// </summary>
        private GameObject spawnedDamagePrefab;

        /// <summary>
        /// Throttles sparks to one per 0.2 s.
        /// </summary>
        private float lastSparkTime;
        /// <summary>
        /// Throttles Speak to one line per 3 s unless forced.
        /// </summary>
        private float lastSpeakTime;

        /// <summary>
        /// Accumulates only after beenInBounds (or ForcedDespawn), and resets on entering the Far
        /// zone.
        /// </summary>
        private float outOfBoundsTime;
        private bool beenInBounds;

        /// <summary>
        /// Smoothed burn rate, so fuel use ramps up and down rather than jumping.
        /// </summary>
        private float currentFuelConsumption;

        protected GameObject destroyedInstance;

        protected virtual void Awake()
        {
            // Components come from this object and its children, and they may be null. Later code
            // null-checks some of them (CarController, Registry, ScoreActor), but Rigidbody is
            // used unchecked.
            CarController = GetComponentInChildren<RCCCarControllerV2>();
            Rigidbody = GetComponentInChildren<Rigidbody>();
            Despawning = GetComponentInChildren<DespawningObject>();
            Registry = GetComponentInChildren<LevelZoneRegisty>();
            ScoreActor = GetComponentInChildren<ScoreEventActor>();

            AttachmentPositions.AddRange(GetComponentsInChildren<AttachmentPosition>());

            // The list is created before the spawn loop, so anything reached through EnterCar that
            // touches Passangers finds it ready.
            Passangers = new List<Pedestrian>();

            foreach (Pedestrian prefab in PassangerPrefabs)
            {
                GameObject spawn = Instantiate(prefab.gameObject);
                Pedestrian spawnedPassanger = spawn.GetComponent<Pedestrian>();
                spawnedPassanger.EnterCar(this);
            }
        }

        protected virtual void Start()
        {

        }

        protected virtual void Update()
        {
            // While exploding, the subclass gets no control and all inputs are zeroed, so the car
            // coasts.
            if (!Exploding)
            {
                Control();
            }
            else
            {
                GasInput = 0f;
                BrakeInput = 0f;
                HandbrakeInput = 0f;
                SteeringInput = 0f;
            }

            //fuel
            float fuelConsumption = 0f;
            // Both gas and brake burn fuel; coasting burns none.
            if (GasInput > 0.1f || BrakeInput > 0.1f)
            {
                if (MaxFuel > 0f)
                {
                    fuelConsumption = FuelConsumption;
                }
            }

            // Eases about 5×dt of the gap per frame. For example, at dt = 0.02 the rate moves 10%
            // of the way toward its target, so it takes roughly half a second to settle.
            currentFuelConsumption = Mathf.Lerp(currentFuelConsumption, fuelConsumption, 5f * Time.deltaTime);
            // Fuel is not floored at zero here.
            Fuel -= currentFuelConsumption * Time.deltaTime;

            //the controller
            if (CarController)
            {
                CarController.gasInput = GasInput;
                CarController.brakeInput = BrakeInput;
                CarController.handbrakeInput = HandbrakeInput;
                CarController.steerInput = SteeringInput;
            }

            if (Registry)
            {
                // Outside Near with the clock armed, time accumulates; inside Far, the clock arms
                // and resets. Inside Near but outside Far, the clock holds its value.
                if ((beenInBounds || ForcedDespawn) && !Registry.InZone(LevelZone.ZoneType.Near))
                {
                    outOfBoundsTime += Time.deltaTime;
                }
                else if (Registry.InZone(LevelZone.ZoneType.Far))
                {
                    beenInBounds = true;
                    outOfBoundsTime = 0f;
                }

                // Despawning also needs the car to be outside the Front zone. While all conditions
                // hold, Despawn is called again every frame.
                if (DespawnDuration >= 0f && outOfBoundsTime > DespawnDuration && !Registry.InZone(LevelZone.ZoneType.Front))
                {
                    Despawn();
                }
            }

            if (CarController && CarController.speed > 1f)
            {
                lastSpeedTime = Time.time;
            }

            if (CarController && CarController.COM)
            {
                Ray ray = new Ray(CarController.COM.position, Vector3.down);
                RaycastHit hit;
                // InAir is true when no ground lies anywhere below the COM, or when the nearest
                // ground is farther than InAirGroundDistance.
                InAir = !Physics.Raycast(ray, out hit, float.MaxValue, GroundLayers) || hit.distance > InAirGroundDistance;
            }

            // Gives the top-priority passenger a chance to speak every frame while the car is
            // intact.
            if (SpeakingPassanger && !Exploded && !Exploding)
            {
                SpeakingPassanger.OnCarIdleSpeak();
            }
        }

        protected virtual void Control()
        {

        }

        protected virtual void OnCollisionEnter(Collision collision)
        {
            // Only the first contact point is used for effects and damage.
            ContactPoint contact = collision.contacts[0];

            //sparks
            if (HitEffectLayers == (HitEffectLayers | (1 << collision.gameObject.layer)) &&
                Time.time - lastSparkTime > 0.2f)
            {
                EffectsFactory.SpawnSparks(contact.point, Quaternion.LookRotation(contact.normal));
                lastSparkTime = Time.time;
            }

            //damage
            if (DamageLayers == (DamageLayers | (1 << collision.gameObject.layer)))
            {
                // A body without a rigidbody counts as heavy as this car. The clamp then caps it
                // at half this car's mass, so damageMass lies in [0, 0.5]. For example, with own
                // mass 1000, another of 3000 gives 0.5 and another of 200 gives 0.2.
                float othermass = collision.rigidbody ? collision.rigidbody.mass : Rigidbody.mass;
                othermass = Mathf.Clamp(othermass, 0f, 0.5f * Rigidbody.mass);
                float damageMass = othermass / Rigidbody.mass;

                Vector3 damageCenter = CarController && CarController.COM ? CarController.COM.position : transform.position;

                Vector3 damageChord = contact.point - damageCenter;
                // Keeps only the part of the impact velocity along the line from the centre to the
                // contact. For example, a 10 m/s hit along that line with damageMass 0.5 gives 5
                // damage, while a glancing hit perpendicular to it gives none.
                Vector3 damageForce = Vector3.Project(-collision.relativeVelocity, damageChord);
                float damage = damageMass * damageForce.magnitude;
                // Ignored once exploding; AddDamage also decides whether to explode.
                AddDamage(damage);

                //stats
                if (LevelStats.Instance)
                {
                    LevelStats.Instance.AddCarDamaged(this);
                }

                //sounds
                if (HitLines.Length > 0 && !Exploded)
                {
                    // The hit line plays only when the other body has no rigidbody or moves slower
                    // than this car.
                    if (!collision.rigidbody ||
                        collision.rigidbody.velocity.sqrMagnitude < Rigidbody.velocity.sqrMagnitude)
                    {
                        string line = HitLines[UnityEngine.Random.Range(0, HitLines.Length)];
                        Speak(line);
                    }
                }

                //police
                if (MenuPoliceController.Instance)
                {
                    // Called on every damaging collision; the controller's Limit decides whether
                    // police actually appear.
                    MenuPoliceController.Instance.Spawn();
                }
            }

            //bouncing
            if (BounceLayers == (BounceLayers | (1 << collision.gameObject.layer)))
            {
                if (collision.rigidbody && BounceForceMultiplyerOnCollision > 0f)
                {
                    float force = collision.rigidbody.mass * BounceForceMultiplyerOnCollision;

                    // Deferred to the next fixed step; the coroutine checks that the body still
                    // exists.
                    StartCoroutine(DelayedBounce(collision.rigidbody, force));
                }

                // This line is not gated on relative speed. If a damage line already went out this
                // frame, the 3 s throttle in Speak suppresses this one.
                if (HitLines.Length > 0 && !Exploded)
                {
                    string line = HitLines[UnityEngine.Random.Range(0, HitLines.Length)];
                    Speak(line);
                }
            }

            // Fires for every collision, whatever its layer.
            OnCollision.Invoke(collision);

            if (SpeakingPassanger)
            {
                SpeakingPassanger.OnCollisionSpeak(collision);
            }
        }

        public void AddPassanger(Pedestrian pedestrian)
        {
            if (Exploded || Exploding)
            {
                return;
            }

            // Duplicates are ignored, but the jolt below is applied either way.
            if (!Passangers.Contains(pedestrian))
            {
                Passangers.Add(pedestrian);
            }

            // Jolts the car with an explosion force centred on its own position.
            Rigidbody.AddExplosionForce(200000f, transform.position, 100f);
        }

        public bool RemovePassanger(Pedestrian pedestrian, out Vector3 position)
        {
            // Stays zero whenever the method returns false.
            position = Vector3.zero;

            if (Exploded)
            {
                return false;
            }

            Vector3 doorLPosition = CarController.COM.TransformPoint(DoorOffset);
            Vector3 doorRPosition = CarController.COM.TransformPoint(new Vector3(DoorOffset.x * -1f, DoorOffset.y, DoorOffset.z));

            bool leftClear = !Physics.CheckSphere(doorLPosition, 0.2f, DoorLayers);
            bool rightClear = !Physics.CheckSphere(doorRPosition, 0.2f, DoorLayers);

            // Each door is tested with a 0.2-radius sphere against DoorLayers; the right door wins
            // when both are clear.
            if (!rightClear && !leftClear)
            {
                return false;
            }

            Vector3 doorPosition = doorLPosition;
            if (rightClear)
            {
                doorPosition = doorRPosition;
            }

            Ray ray = new Ray(doorPosition + Vector3.up * 3f, Vector3.down);
            RaycastHit hit;
            // Ground must lie within 3 units above or below the door, since the ray starts 3 up
            // and runs 6 down; otherwise the passenger cannot get out.
            if (!Physics.Raycast(ray, out hit, 6f, GroundLayers))
            {
                return false;
            }

            position = hit.point;

            Passangers.Remove(pedestrian);
            Rigidbody.AddExplosionForce(150000f, transform.position, 100f);

            return true;
        }

        public void RemoveAllPassangers(float delay = 0f)
        {
            if (Exploded)
            {
                return;
            }

            // The reverse loop keeps indices valid if LeaveCar removes the pedestrian from
            // Passangers.
            for (int i = Passangers.Count - 1; i >= 0; i--)
            {
                Passangers[i].LeaveCar(delay);
            }
        }

        public void AddDamage(float damage)
        {
            if (Exploding || Exploded)
            {
                return;
            }

            // Checks the total before this hit is added, so the damage effect appears on the first
            // hit after Damage has crossed half the limit. With a limit of 100, going from 40 to
            // 60 spawns nothing; the next hit does.
            if (Damage > ExplodeDamageLimit / 2f && !spawnedDamagePrefab)
            {
                Quaternion rotation = Quaternion.LookRotation(Vector3.up);
                spawnedDamagePrefab = EffectsFactory.SpawnRandom(DamagePrefabs, transform.position, rotation, -1f);

                if (spawnedDamagePrefab)
                {
                    spawnedDamagePrefab.transform.SetParent(transform);
                }
            }

            Damage += damage;

            if (Damage > ExplodeDamageLimit)
            {
                // The coroutine runs synchronously up to its first yield, so Exploding is already
                // true when this returns, and later AddDamage calls return early.
                StartCoroutine(Explode());
            }

            // Reports this hit's amount, including the hit that starts the explosion.
            OnDamage.Invoke(damage);
        }

        public IEnumerator DelayedBounce(Rigidbody rigidbody, float force)
        {
            yield return new WaitForFixedUpdate();

            if (!rigidbody)
            {
                yield break;
            }

            rigidbody.AddExplosionForce(force, transform.position, 100f, BounceUpwardsForce);
        }

        public void Repair()
        {
            Repair(Damage);
        }

        public void Repair(float amount)
        {
            if (Exploding || Exploded)
            {
                return;
            }

            // Clamped at zero. The damage effect is removed even on a partial repair, and it
            // respawns on the next hit while Damage is still above half the limit.
            Damage = Mathf.Max(Damage - amount, 0f);
            if (CarController)
            {
                CarController.repairNow = true;
            }

            if (spawnedDamagePrefab)
            {
                Destroy(spawnedDamagePrefab);
            }
        }

        public void Refuel(float amount)
        {
            // Capped at MaxFuel; a negative amount is not floored.
            Fuel += amount;

            if (Fuel > MaxFuel)
            {
                Fuel = MaxFuel;
            }
        }

        public void Speak(string line, bool force = false, float duration = 0f)
        {
            // The car itself stays silent while it carries any passenger.
            if (Passangers.Count > 0)
            {
                return;
            }

            if (!force && Time.time - lastSpeakTime < 3f)
            {
                return;
            }

            // The timestamp is set before the zone and visibility checks, so a suppressed line
            // still uses up the 3 s window.
            lastSpeakTime = Time.time;

            if (Registry && !Registry.InZone(LevelZone.ZoneType.Far))
            {
                return;
            }

            // Only the first child renderer is checked; it must currently be seen by some camera.
            Renderer renderer = transform.GetComponentInChildren<Renderer>();
            if (!renderer || !renderer.isVisible)
            {
                return;
            }

            EffectInterface.Instance.ChatDialog(transform, line, DialogColor, duration);
        }
         
        private IEnumerator Explode()
        {
            // Guards against a second run while the first is still waiting on smoke.
            if (Exploding)
            {
                yield break;
            }

            Exploding = true;

            Quaternion lookUp = Quaternion.LookRotation(Vector3.up);

            GameObject fire = EffectsFactory.SpawnRandom(FirePrefabs, transform.position, lookUp, -1f);
            if (fire)
            {
                fire.transform.parent = transform;
            }

            if (ExplodeLines.Length > 0)
            {
                string line = ExplodeLines[UnityEngine.Random.Range(0, ExplodeLines.Length)];
                // Forced past the 3 s throttle, but still dropped if the car has passengers, is
                // outside the Far zone or is not visible.
                Speak(line, true);
            }

            OnBeginExploding.Invoke();

            float smokeDuration = UnityEngine.Random.Range(MinSmokeDuration, MaxSmokeDuration);
            yield return new WaitForSeconds(smokeDuration);

            //if there's a prefab then it's destroyed, otherwise just smoke
            if (DestroyedPrefab)
            {
                // The wreck is placed 0.1 above the car and parented to the car's parent, or to
                // the loaded level when the car has none. It inherits the car's velocities so it
                // keeps moving.
                destroyedInstance = EffectsFactory.Spawn(DestroyedPrefab, transform.position + Vector3.up * 0.1f, transform.rotation, -1f);

                Transform parent = transform.parent;

                if (!parent && LevelParent.Instance.LoadedLevel)
                {
                    parent = LevelParent.Instance.LoadedLevel.transform;
                }
                destroyedInstance.transform.SetParent(parent);

                Rigidbody destroyedRigidbody = destroyedInstance.GetComponent<Rigidbody>();
                if (destroyedRigidbody)
                {
                    destroyedRigidbody.velocity = Rigidbody.velocity;
                    destroyedRigidbody.angularVelocity = Rigidbody.angularVelocity;
                }
            }

            EffectsFactory.Explosion(transform.position, ExplodeRadius, ExplodeForce, ExplodeDamage);

            if (ScoreActor)
            {
                ScoreActor.Break();
            }

            //without a destroyed prefab make it all black
            if (!DestroyedPrefab)
            {
                MeshRenderer[] renderers = GetComponentsInChildren<MeshRenderer>();

                foreach (MeshRenderer mr in renderers)
                {
                    // Accessing material gives each renderer its own material instance, so only
                    // this car turns black.
                    mr.material.color = Color.black;
                }
            }

            GameObject smoke = EffectsFactory.SpawnRandom(SmokePrefabs, transform.position, lookUp, -1f);
            if (smoke)
            {
                smoke.transform.parent = transform;
                if (DestroyedPrefab)
                {
                    // With a wreck, the smoke follows the wreck, because the car itself is about
                    // to be destroyed.
                    smoke.transform.parent = destroyedInstance.transform;
                }
            }

            if (spawnedDamagePrefab)
            {
                Destroy(spawnedDamagePrefab);
            }

            if (fire)
            {
                Destroy(fire);
            }

            // Makes the burnt-out car heavier, so it is harder to push around.
            Rigidbody.mass *= 1.2f;

            //stats
            if (LevelStats.Instance)
            {
                LevelStats.Instance.AddCarExploded(this);
            }

            OnExplode.Invoke();

            if (DestroyOnExplosion || DestroyedPrefab)
            {
                // Destroy takes effect at the end of the frame, so the state flags below are still
                // set.
                Destroy(gameObject);
            }

            Exploding = false;
            Exploded = true;
        }

        public virtual void Despawn()
        {

        }

        #region Attachments
        public virtual void CreateAttachment(AttachmentSlot slot, Attachment attachment)
        {
            StartCoroutine(CreateAttachmentSequence(slot, attachment));
        }

        private IEnumerator CreateAttachmentSequence(AttachmentSlot slot, Attachment attachment)
        {
            if (!attachment)
            {
                yield break;
            }

            // Does nothing if the attachment is null, the car has no position for this slot or the
            // slot is already filled.
            AttachmentPosition position = AttachmentPositions.Find(p => p.Slot == slot);

            if (!position)
            {
                yield break;
            }

            if (Attachments.ContainsKey(slot))
            {
                yield break;
            }

            GameObject instance = Instantiate(attachment.gameObject, position.transform.position, position.transform.rotation);
            // Parented to the car's parent, not the car, keeping its world pose; only the joint
            // ties it to the car's body.
            instance.transform.SetParent(transform.parent, true);
            instance.name = attachment.name;

            Attachment attachmentInstance = instance.GetComponentInChildren<Attachment>();
            Joint joint = attachmentInstance.Joint;
            joint.connectedBody = Rigidbody;

            // Registered before the wait, so a second request for the same slot during the 0.1 s
            // is rejected.
            Attachments.Add(slot, attachmentInstance);

            //joint will not create proper joint if it exceeds the limits at the start, so set it to infinity first
            float breakForce = joint.breakForce;
            float breakTorque = joint.breakTorque;
            joint.breakForce = float.PositiveInfinity;
            joint.breakTorque = float.PositiveInfinity;

            //physics
            yield return new WaitForSeconds(0.1f);

            // The original break limits are restored only if the joint survived the settling
            // period.
            if (joint)
            {
                joint.breakForce = breakForce;
                joint.breakTorque = breakTorque;
            }
        }

        public Attachment DetachAttachment(AttachmentSlot slot)
        {
            if (!Attachments.ContainsKey(slot))
            {
                return null;
            }

            // A stale entry for a destroyed attachment is dropped, and the call returns null.
            if (!Attachments[slot])
            {
                Attachments.Remove(slot);
                return null;
            }

            Attachment attachment = Attachments[slot];
            Destroy(attachment.Joint);
            // Runs the attachment's own break handling as if the joint had snapped under maximum
            // force.
            attachment.OnJointBreak(float.MaxValue);
            Attachments.Remove(slot);
            return attachment;
        }

        public void DetachAttachments()
        {
            // Walks the configured AttachmentSlots, not the Attachments keys, so only attachments
            // in listed slots are detached.
            foreach (AttachmentSlot attachmentSlot in AttachmentSlots)
            {
                DetachAttachment(attachmentSlot);
            }
        }
        #endregion
    }
}
