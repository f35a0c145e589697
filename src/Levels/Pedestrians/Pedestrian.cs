/*
 * Drives one pedestrian character: it sets detail levels from its zone each frame, steers Final IK
 * look-at and aim targets toward the player car, fires its weapon, speaks random dialog lines,
 * rides in cars and turns into a ragdoll on death. Awake gathers child components and switches
 * ragdoll physics off. Start creates the IK target objects and hooks OnPostLookAtIK and
 * OnPostAimIK to the solvers' post-update events, and OnDestroy unhooks them. Update ties IK,
 * animator and rigidbody physics to the registry's Near and Far zones until Dead or Dying is set.
 * Die turns the ragdoll on and runs the dying and disappearing coroutines side by side, while
 * EnterCar and LeaveCar hide and restore renderers and solid colliders. Every dialog line goes
 * through Speak, which keeps one throttle timestamp.
 */
namespace Crossing.Levels.Pedestrians
{
    using RootMotion.FinalIK;
    using System;
    using System.Collections;
    using UnityEngine;

    using cydarel.Promises;
    using Levels.Generators;
    using Levels.Traffic;
    using Effects;

    public class Pedestrian : MonoBehaviour
    {
        #region Settings

        [Header("Setup")]
        public string Name;
        public bool StartSpawned = false;
        /// <summary>
        /// Centre of the random wait before the balloon appears in DyingSequence; the actual wait
        /// runs from one second less to one second more.
        /// </summary>
        public float DieDelay;
        public float DespawnDuration = 1f;
        /// <summary>
        /// Seconds after Die before the whole GameObject is destroyed, counted independently of
        /// DieDelay.
        /// </summary>
        public float DissapearDelay;
        public string GhostLayer = "Ghosts";
        /// <summary>
        /// Layers whose triggers switch the ragdoll on; a collision with an object on these layers
        /// also kills the pedestrian.
        /// </summary>
        public LayerMask KillLayers;
        public AudioClip[] DieSounds;

        [Header("Dialog")]
        public bool Speaks = true;
        public bool InScriptedDialog = true;
        public string[] DieLines = new string[0];
        public string[] IdleLines = new string[0];
        public string[] CarIdleLines = new string[0];
        public string[] CarPedestrianCollisionLines = new string[0];
        public string[] CarCarCollisionLines = new string[0];
        public string[] CarEnterLines = new string[0];
        public string[] GoalCompleteLines = new string[0];
        public string[] PlayerEnterVisionLines = new string[0];

        [Header("Effects")]
        public GameObject BallonPrefab;
        public LayerMask EffectLayers;
        public int SpeakingPriority;
        public Color DialogColor;
        /// <summary>
        /// Bounds in seconds for the random gap between idle lines, used both on foot and by
        /// OnCarIdleSpeak.
        /// </summary>
        public float IdleSpeakMinTime;
        public float IdleSpeakMaxTime;

        [Header("Look At")]
        public Transform LookAtOverride;
        public bool ShootAtPlayerCar;
        public bool AimAtPlayerCar = false;
        public bool LookAtPlayerCar = false;
        public float VisionDistance;
        public LayerMask VisionBlockLayers;
        /// <summary>
        /// Minimum speed of the look-at target in units per second; OnPostLookAtIK moves the target
        /// faster when it is far away.
        /// </summary>
        public float LookAtLerp = 1f;
        public float AimLerp = 5f;
        /// <summary>
        /// Yaw difference to the player, in degrees, that the head may cover alone; beyond it the
        /// whole body turns.
        /// </summary>
        public float MaxLookAtAngle;
        public Vector3 DefaultLookAtTargetOffset;
        /// <summary>
        /// Seconds after the player is first seen before the first shot may be fired.
        /// </summary>
        public float ReactionTime = 0.2f;

        [Header("Movement")]
        public float MaxTurnSpeed = 500f;
        public float TurnSpeed;

        [Header("Weapon")]
        public Weapon WeaponPrefab;
        private WeaponPlaceholder weaponPlaceholder;

        #endregion

        #region Input

        #endregion

        #region Output

        #endregion

        #region Variables

        [Header("Debug")]
        public Car CurrentCar;
        public bool Dead;
        public bool Dying;
        public LevelZoneRegisty Registry;

        private RagdollUtility ragdollUtility;
        private Animator animator;
        private SkinnedMeshRenderer[] meshRenderers;
        private AudioSource audio;
        /// <summary>
        /// Every child rigidbody; each stays kinematic and non-colliding until the pedestrian is
        /// near, dies or touches a kill trigger.
        /// </summary>
        public Rigidbody[] Rigidbodies;
        private Collider[] colliders;
        private Transform[] transforms;

        public ScoreEventActor ScoreActor;

        private LookAtIK lookAtIk;
        private Transform lookAtIkTarget;
        private AimIK aimIk;
        private Transform aimIkTarget;
        private Weapon weapon;
        /// <summary>
        /// Set by DoShoot and cleared by OnPostAimIK right after it calls Weapon.Shoot.
        /// </summary>
        private bool shooting;

        /// <summary>
        /// Non-null while a DoShoot run is pending, which stops another from starting.
        /// </summary>
        private Coroutine shootingCoroutine;

        public Transform LowerArmRight;
        public Transform HandRight;
        public Transform Head;

        /// <summary>
        /// Time of the last hit effect; effects are spaced at least half a second apart.
        /// </summary>
        private float lastHitTime;

        /// <summary>
        /// Time of the last line Speak let through; lines are kept at least a second apart unless
        /// forced.
        /// </summary>
        private float lastSpeakTime;
        /// <summary>
        /// Absolute Time.time after which the next idle line may play, shared by on-foot and in-car
        /// idle speech.
        /// </summary>
        private float nextIdleSpeakTime;
        private float lastActiveTime;

        private bool playerCollisionsDisabled;

        private Vector3 footPosition;

        /// <summary>
        /// Both are set when the player car is first seen while ShootAtPlayerCar holds;
        /// playerInVision is never cleared in this class, so the enter-vision line and the reaction
        /// timestamp happen at most once per pedestrian.
        /// </summary>
        private float playerEnterVisionTime;
        private bool playerInVision;

        #endregion

        #region Events

        #endregion

        #region Functions

        protected virtual void Awake()
        {
            this.audio = GetComponentInChildren<AudioSource>();
            this.animator = GetComponentInChildren<Animator>();
            this.meshRenderers = GetComponentsInChildren<SkinnedMeshRenderer>();
            this.Registry = GetComponentInChildren<LevelZoneRegisty>();
            this.ScoreActor = GetComponentInChildren<ScoreEventActor>();

            this.lookAtIk = GetComponentInChildren<LookAtIK>();
            this.aimIk = GetComponentInChildren<AimIK>();

            // Ragdoll bodies start kinematic and ignore collisions, and the ragdoll utility is
            // disabled, so the body stays animated until Update, Die or OnTriggerEnter turn
            // physics on.
            this.colliders = GetComponentsInChildren<Collider>();
            this.Rigidbodies = GetComponentsInChildren<Rigidbody>();
            foreach (Rigidbody rigidbody in Rigidbodies)
            {
                rigidbody.isKinematic = true;
                rigidbody.detectCollisions = false;
            }
            this.ragdollUtility = GetComponentInChildren<RagdollUtility>();
            this.ragdollUtility.enabled = false;

            // Bones are found by lower-cased name. A right lower arm or forearm is tested before a
            // right hand, so a name holding both counts as the arm. Later matches overwrite
            // earlier ones. CanSee, Speak and DyingSequence use these bones without null checks,
            // so the rig must contain matching names.
            this.transforms = GetComponentsInChildren<Transform>();
            foreach (Transform t in transforms)
            {
                var n = t.gameObject.name.ToLowerInvariant();

                if ((n.Contains("lowerarm") || n.Contains("forearm")) && n.Contains("right"))
                {
                    LowerArmRight = t;
                }
                else if (n.Contains("hand") && n.Contains("right"))
                {
                    HandRight = t;
                }
                else if (n.Contains("head"))
                {
                    Head = t;
                }
            }


            this.weaponPlaceholder = GetComponentInChildren<WeaponPlaceholder>();
            
            // A prefab weapon is spawned under the placeholder with zero local position and
            // rotation, so it sits exactly on the placeholder; otherwise any Weapon already in the
            // hierarchy is used.
            if(WeaponPrefab && weaponPlaceholder)
            {
                var weaponObject = GameObject.Instantiate(WeaponPrefab.gameObject, weaponPlaceholder.transform);
                
                weaponObject.transform.localPosition = Vector3.zero;
                weaponObject.transform.localRotation = Quaternion.identity;

                this.weapon = weaponObject.GetComponent<Weapon>();
            }
            else
            {
                this.weapon = GetComponentInChildren<Weapon>();
            }

            // change the animation time so character
            // animations don't all act in unison
            {
                var state = animator.GetCurrentAnimatorStateInfo(0);
                
                // Replays the current state from a random normalized time between 0 and 1 on layer
                // 0.
                animator.Play(state.fullPathHash, 0, UnityEngine.Random.Range(0f, 1f));
            }
        }

        protected virtual void Start()
        {
            // The first idle line is scheduled as an absolute time; with bounds 5 and 10 it falls
            // between 5 and 10 seconds of game time.
            this.nextIdleSpeakTime = UnityEngine.Random.Range(IdleSpeakMinTime, IdleSpeakMaxTime);

            if (this.lookAtIk)
            {
                // The target objects are parented to the pedestrian, so they move and are
                // destroyed with it.
                GameObject go = new GameObject();
                go.name = "LookAt Target";
                this.lookAtIkTarget = go.transform;
                this.lookAtIkTarget.SetParent(this.transform);
                this.lookAtIk.solver.target = go.transform;
                if (LookAtOverride)
                {
                    // Without this the target starts at the world origin, where the new object was
                    // created, and has to travel from there.
                    this.lookAtIkTarget.position = this.LookAtOverride.position;
                }
                this.lookAtIk.solver.OnPostUpdate += OnPostLookAtIK;
            }

            if (this.aimIk)
            {
                GameObject go = new GameObject();
                go.name = "Aim Target";
                this.aimIkTarget = go.transform;
                this.aimIkTarget.SetParent(this.transform);
                this.aimIk.solver.target = go.transform;
                this.aimIk.solver.OnPostUpdate += OnPostAimIK;
            }
        }

        protected virtual void Update()
        {
            // Detail level by zone: Near turns on IK and rigidbody physics, and Far keeps the
            // animator running. Once Dying or Dead is set this block stops, so it cannot make the
            // ragdoll kinematic again.
            if(this.Dying == false && this.Dead == false)
            {
                bool inNear = this.Registry && Registry.InZone(LevelZone.ZoneType.Near);
                bool inFar = this.Registry && Registry.InZone(LevelZone.ZoneType.Far);

                if(this.aimIk)
                {
                    this.aimIk.enabled = inNear;
                }
                if(this.lookAtIk)
                {
                    this.lookAtIk.enabled = inNear;
                }
                
                animator.enabled = inFar;

                foreach(var r in Rigidbodies)
                {
                    r.isKinematic = !inNear;
                    r.detectCollisions = inNear;
                }
            }

            if (this.CurrentCar != null)
            {
                // While riding, the pedestrian is snapped to the car's origin every frame.
                this.transform.position = this.CurrentCar.transform.position;
            }

            // On-foot idle speech only; in-car idle lines come from OnCarIdleSpeak.
            if(Speaks && InScriptedDialog == false && Dead == false && !CurrentCar)
            {
                if(Time.time > nextIdleSpeakTime && IdleLines != null && IdleLines.Length > 0)
                {
                    var line = IdleLines[UnityEngine.Random.Range(0, IdleLines.Length)];

                    Speak(line);

                    nextIdleSpeakTime = Time.time + UnityEngine.Random.Range(IdleSpeakMinTime, IdleSpeakMaxTime);
                }
            }
        }

        /// <summary>
        /// Runs after each aim solver update, so a target moved here is used in the next solve. The
        /// weight eases toward 1 while the player is visible and toward 0 otherwise, closing 5 ×
        /// deltaTime of the gap per call, about 0.08 at 60 fps.
        /// </summary>
        private void OnPostAimIK()
        {
            if(CurrentCar)
            {
                return;
            }

            // A false AimAtPlayerCar only adds one more ease toward 0; ShootAtPlayerCar with a
            // visible player still pulls the weight toward 1 below.
            if(this.AimAtPlayerCar == false)
            {
                this.aimIk.solver.IKPositionWeight = Mathf.Lerp(this.aimIk.solver.IKPositionWeight, 0f, 5f * Time.deltaTime);
            }

            var canSeePlayer = false;
            if(PlayerCar.Instance)
            {
                canSeePlayer = CanSee(PlayerCar.Instance.CarController.COM);
            }

            if(ShootAtPlayerCar && (Dying == false && Dead == false) && PlayerCar.Instance && PlayerCar.Instance.CarController && playerInVision == false)
            {
                if(canSeePlayer)
                {
                    playerEnterVisionTime = Time.time;
                    playerInVision = canSeePlayer;

                    if(PlayerEnterVisionLines.Length > 0)
                    {
                        Speak(PlayerEnterVisionLines[UnityEngine.Random.Range(0, PlayerEnterVisionLines.Length)]);
                    }
                }
            }

            if(weapon && ShootAtPlayerCar && (Dying == false && Dead == false) && PlayerCar.Instance && PlayerCar.Instance.CarController)
            {
                if(canSeePlayer)
                {
                    // add random spread
                    if(UnityEngine.Random.value < 0.05f)
                    {
                        // In about one call in twenty the target jumps by up to 2 units, and the
                        // lerp below then pulls it back toward the car's centre of mass.
                        this.aimIkTarget.position += UnityEngine.Random.insideUnitSphere * 2f;
                    }

                    this.aimIkTarget.position = Vector3.Lerp(this.aimIkTarget.position, PlayerCar.Instance.CarController.COM.position, this.AimLerp * Time.deltaTime);
                    this.aimIk.solver.IKPositionWeight = Mathf.Lerp(this.aimIk.solver.IKPositionWeight, 1f, 5f * Time.deltaTime);

                    // A shot is allowed once the aim has nearly settled, the reaction time since
                    // first sighting has passed and no earlier DoShoot run is pending.
                    if (aimIk.solver.IKPositionWeight > 0.9f && Time.time > playerEnterVisionTime + ReactionTime && shootingCoroutine == null)
                    {
                        // StartCoroutine runs DoShoot up to its first yield at once, so shooting
                        // is already true when the check below runs in this same call.
                        this.shootingCoroutine = StartCoroutine(DoShoot());
                    }
                }
                else
                {
                    this.aimIk.solver.IKPositionWeight = Mathf.Lerp(this.aimIk.solver.IKPositionWeight, 0f, 5f * Time.deltaTime);
                }
            }
            else
            {
                this.aimIk.solver.IKPositionWeight = Mathf.Lerp(this.aimIk.solver.IKPositionWeight, 0f, 5f * Time.deltaTime);
            }

            if(shooting && weapon)
            {
                weapon.Shoot(this);
                this.shooting = false;
            }            
        }

        /// <summary>
        /// Moves the look-at target toward LookAtOverride when it is set, or else toward the player
        /// car or a local default point when LookAtPlayerCar is on; with neither, the target stays
        /// where it is.
        /// </summary>
        private void OnPostLookAtIK()
        {
            if(CurrentCar)
            {
                return;
            }

            if(this.LookAtOverride)
            {
                var d = (lookAtIkTarget.position - LookAtOverride.position).sqrMagnitude;
                // The step is the larger of LookAtLerp × deltaTime and a tenth of the squared
                // distance × deltaTime, so far targets catch up quickly: at 5 units away it moves
                // 25/10 = 2.5 units per second, against a LookAtLerp of 1.
                this.lookAtIkTarget.position = Vector3.MoveTowards(lookAtIkTarget.position, LookAtOverride.position, Mathf.Max(LookAtLerp * Time.deltaTime, d / 10f * Time.deltaTime));
            }
            else if(LookAtPlayerCar)
            {
                // Fallback point in the pedestrian's local space, used whenever the player car is
                // not visible.
                var target = transform.TransformPoint(DefaultLookAtTargetOffset);

                

                if(!Dying && !Dead && PlayerCar.Instance && PlayerCar.Instance.CarController && CanSee(PlayerCar.Instance.CarController.COM))                
                {
                    var toPlayer = (PlayerCar.Instance.CarController.COM.position - this.Head.position);
                    target = PlayerCar.Instance.CarController.COM.position;

                    // Atan2 of x over z gives the yaw in degrees on the same scale as Unity's Y
                    // euler angle, with 0 along +Z.
                    var angleToPlayer = Mathf.Atan2(toPlayer.x, toPlayer.z) * Mathf.Rad2Deg;
                    var delta = Mathf.DeltaAngle(this.transform.eulerAngles.y, angleToPlayer);

                    // The body turns only when the player is outside MaxLookAtAngle, by at most
                    // MaxTurnSpeed × deltaTime degrees; a delta of 120 with a limit of 60, at 500
                    // degrees per second and 0.02 s, turns it 10 degrees this frame.
                    if(Mathf.Abs(delta) > MaxLookAtAngle)
                    {
                        // The new yaw minus the current one, so Rotate applies only this frame's
                        // step.
                        var turnAngle = Mathf.MoveTowardsAngle(this.transform.eulerAngles.y, angleToPlayer, MaxTurnSpeed * Time.deltaTime) - transform.eulerAngles.y;

                        this.transform.Rotate(Vector3.up, turnAngle);
                    }
                }

                var d = (lookAtIkTarget.position - target).sqrMagnitude;
                this.lookAtIkTarget.position = Vector3.MoveTowards(lookAtIkTarget.position, target, Mathf.Max(LookAtLerp * Time.deltaTime, d / 10f * Time.deltaTime));
            }
        }

        /// <summary>
        /// This only raises the flag that OnPostAimIK consumes, then, a frame later, clears the
        /// handle so the next shot can be scheduled.
        /// </summary>
        private IEnumerator DoShoot()
        {
            this.shooting = true;
            yield return null;
            this.shootingCoroutine = null;
        }

        /// <summary>
        /// Can the pedestrian see a target from their vision point with no obstructions.
        /// </summary>
        public bool CanSee(Transform target)
        {
            var diff = (target.position - Head.transform.position);
            var dir = diff.normalized;

            // Comparing squared lengths rejects far targets without a square root.
            if(diff.sqrMagnitude > this.VisionDistance * this.VisionDistance)
            {
                return false;
            }
            
            var distance = diff.magnitude;

            // Any collider on VisionBlockLayers between the head and the target blocks sight.
            return !Physics.Raycast(Head.transform.position, dir, distance, this.VisionBlockLayers);
        }

        /// <summary>
        /// Ignored if the pedestrian is already dead or riding a car; otherwise Dead is set at
        /// once, so repeat calls return early.
        /// </summary>
        public void Die(int assistScore = 0, string assistText = "", Vector3? velocity = null)
        {
            if (this.Dead)
            {
                return;
            }

            if(this.CurrentCar)
            {
                return;
            }

            this.Dead = true;

            foreach (Rigidbody rigidbody in Rigidbodies)
            {
                rigidbody.isKinematic = false;
                rigidbody.detectCollisions = true;
            }

            this.ragdollUtility.EnableRagdoll();

            // The two coroutines run side by side; DissappearSequence destroys the GameObject
            // after DissapearDelay, which also stops DyingSequence if it is still waiting.
            StartCoroutine(DyingSequence());

            StartCoroutine(DissappearSequence());

            if(LevelStats.Instance)
            {
                LevelStats.Instance.AddPedestrianKilled(this);
            }

            // The death line goes through Speak, which may still drop it when the pedestrian is
            // off screen or outside the Near zone.
            if(this.DieLines.Length > 0 && Speaks && this.InScriptedDialog == false)
            {
                var line = this.DieLines[UnityEngine.Random.Range(0, DieLines.Length)];
                Speak(line);
            }

            if(audio && DieSounds != null && DieSounds.Length > 0)
            {
                audio.PlayOneShot(DieSounds[UnityEngine.Random.Range(0, DieSounds.Length)]);
            }

            if(ScoreActor)
            {
                this.ScoreActor.Break();
            }

            
        }

        private void Despawn()
        {
            Dissappear();
        }

        public void Dissappear()
        {
            UnityEngine.GameObject.Destroy(this.gameObject);
        }

        public IEnumerator DyingSequence()
        {
            // Guards against a second run; Die already blocks repeats through Dead, but this
            // method is public.
            if (this.Dying)
            {
                yield break;
            }

            this.Dying = true;

            // Float Random.Range, so a DieDelay of 3 gives a wait between 2 and 4 seconds.
            yield return new WaitForSeconds(UnityEngine.Random.Range(this.DieDelay - 1f, this.DieDelay + 1f));

            foreach(var t in transforms)
            {
                t.gameObject.layer = LayerMask.NameToLayer(this.GhostLayer);
            }            

            // The balloon spawns at the right hand and is tied by its SpringJoint to the right
            // lower arm's rigidbody, so the prefab needs a SpringJoint and the arm a Rigidbody.
            GameObject balloon = EffectsFactory.Spawn(this.BallonPrefab, this.HandRight.position, Quaternion.identity, 10f);
            var balloonJoint = balloon.GetComponent<SpringJoint>();

            balloonJoint.connectedBody = this.LowerArmRight.GetComponent<Rigidbody>();


            // Every ragdoll body gets a mass of 1 once the balloon is attached.
            foreach(var r in Rigidbodies)
            {
                r.mass = 1f;
            }
        }

        public IEnumerator DissappearSequence()
        {
            yield return new WaitForSeconds(this.DissapearDelay);

            this.Dissappear();
        }

        /// <summary>
        /// Hands the line to PromiseFactory with the given delay; every check below runs inside
        /// that callback rather than at the time of the call.
        /// </summary>
        public void Speak(string line, float delay = 0f, bool force = false, float duration = 0f)
        {
            PromiseFactory.StartNewDeferred((d) =>
            {
                // Unity's overloaded equality reports a destroyed component as null.
                if(this == null) // possible to die during wait
                {
                    return;
                }

                // Lines less than a second after the last accepted line are dropped unless force
                // is set; a call 0.4 s after the last one is skipped.
                if(force == false && Time.time - lastSpeakTime < 1f)
                {
                    return;
                }

                if (LevelParent.Instance.LevelTime < 1f)
                {
                    return;
                }

                // The timestamp is taken before the visibility and zone checks, so a line dropped
                // there still blocks other lines for a second.
                lastSpeakTime = Time.time;

                var renderer = GetComponentInChildren<Renderer>();

                // Passengers skip the on-screen test because EnterCar disables their renderers.
                if(CurrentCar == null)
                {
                    if(!renderer || renderer.isVisible == false)
                    {
                        // only if on screen
                        return;
                    }
                }

                // Outside the Near zone no line is shown, whether on foot or in a car.
                if(Registry && Registry != null && Registry.InZone(LevelZone.ZoneType.Near) == false)
                {
                    return;
                }
                
                EffectInterface.Instance.ChatDialog(this.Head, line, this.DialogColor, duration);            
            }, delay);
        }

        /// <summary>
        /// Ignored for dead pedestrians. Parents the pedestrian to the car, hides all skinned
        /// meshes and turns off solid colliders while trigger colliders stay on; Update then keeps
        /// the position on the car until DoLeaveCar clears CurrentCar.
        /// </summary>
        public void EnterCar(Car car)
        {
            if(Dead)
            { 
                return;
            }


            this.CurrentCar = car;

            this.footPosition = this.transform.position;

            car.AddPassanger(this);

            this.transform.SetParent(car.transform);

            foreach(var renderer in meshRenderers)
            {
                renderer.enabled = false;
            }

            if(car == PlayerCar.Instance)
            {
                EffectsFactory.SpawnPickup(this.Head.position, new Quaternion());
            }

            foreach(var collider in this.colliders)
            {
                if(collider.isTrigger == false)
                {
                    collider.enabled = false;
                }
            }

            if(this.Speaks && this.InScriptedDialog == false && this.CarEnterLines.Length > 0)
            {
                var line = this.CarEnterLines[UnityEngine.Random.Range(0, this.CarEnterLines.Length)];

                Speak(line);
            }
        }

        /// <summary>
        /// Returns at once; the actual exit happens in DoLeaveCar after delay seconds.
        /// </summary>
        public void LeaveCar(float delay = 0f, Vector3? leavePosition = null, Transform parent = null)
        {
            StartCoroutine(DoLeaveCar(delay, leavePosition, parent));
        }

        private IEnumerator DoLeaveCar(float delay = 0f, Vector3? leavePosition = null, Transform parent = null)
        {
            yield return new WaitForSeconds(delay);

            // Each early exit leaves the pedestrian hidden and in the car: when there is no car,
            // no infinite level or player module, or the car will not remove it.
            if(!this.CurrentCar)
            {
                yield break;
            }

            if(!InfiniteLevelGenerator.InfiniteInstance || !InfiniteLevelGenerator.InfiniteInstance.PlayerModule)
            {
                yield break;
            }

            Vector3 outPosition;
            
            if(this.CurrentCar.RemovePassanger(this, out outPosition) == false)
            {
                yield break;
            }

            // Without an explicit parent the pedestrian is placed under the current player module.
            if (parent == null)
            {
                parent = InfiniteLevelGenerator.InfiniteInstance.PlayerModule.transform;
            }

            this.transform.SetParent(parent);
            
            // A given leavePosition overrides the exit point reported by the car.
            if(leavePosition.HasValue == false)
            {
                this.transform.position = outPosition;
            }
            else
            {
                transform.position = leavePosition.Value;
            }

            foreach(var renderer in this.meshRenderers)
            {
                renderer.enabled = true;
            }

            foreach(var collider in this.colliders)
            {
                if(collider.isTrigger == false)
                {
                    collider.enabled = true;
                }
            }

            // Cleared last, after renderers and colliders are back, so from here Update stops
            // following the car.
            this.CurrentCar = null;
        }

        /// <summary>
        /// Speaks only while riding a car that is neither exploding nor exploded. A collider with
        /// both a Pedestrian and a Car among its parents tries both sets of lines, and Speak's
        /// one-second throttle may then drop one of them.
        /// </summary>
        public void OnCollisionSpeak(Collision collision)
        {
            if(!CurrentCar || CurrentCar.Exploding || CurrentCar.Exploded)
            {
                return;
            }

            var colliderPed = collision.collider.GetComponentInParent<Pedestrian>();

            if(colliderPed && Speaks && InScriptedDialog == false && CarPedestrianCollisionLines != null && CarPedestrianCollisionLines.Length > 0)
            {
                string line = CarPedestrianCollisionLines[UnityEngine.Random.Range(0, CarPedestrianCollisionLines.Length)];
                Speak(line);
            }

            var colliderCar = collision.collider.GetComponentInParent<Car>();

            if(colliderCar && Speaks && InScriptedDialog == false && this.CarCarCollisionLines != null && this.CarCarCollisionLines.Length > 0)
            {
                string line = this.CarCarCollisionLines[UnityEngine.Random.Range(0, this.CarCarCollisionLines.Length)];
                Speak(line);
            }
        }

        /// <summary>
        /// Has no car check of its own and shares nextIdleSpeakTime with the on-foot timer in
        /// Update, so both follow one schedule.
        /// </summary>
        public void OnCarIdleSpeak()
        {
            if (Speaks && InScriptedDialog == false && !Dead)
            {
                if (Time.time > nextIdleSpeakTime && CarIdleLines != null && CarIdleLines.Length > 0)
                {
                    var line = CarIdleLines[UnityEngine.Random.Range(0, CarIdleLines.Length)];

                    Speak(line);

                    nextIdleSpeakTime = Time.time + UnityEngine.Random.Range(IdleSpeakMinTime, IdleSpeakMaxTime);
                }
            }
        }

        /// <summary>
        /// Also receives collisions that PedestrianRigidbody forwards from bone rigidbodies.
        /// </summary>
        public void OnCollisionEnter(Collision collision)
        {
            if(this.Dead)
            {
                return;
            }

            var p = this.transform.position;
            var r = this.transform.rotation;

            // The first contact's point and normal place the effects; without contacts the
            // pedestrian's own position and rotation are used.
            if(collision.contacts.Length > 0)
            {
                p = collision.contacts[0].point;
                r = Quaternion.LookRotation(collision.contacts[0].normal);
            }

            var ragdoll = collision.gameObject.GetComponentInParent<Pedestrian>();

            if(ragdoll && ragdoll == this)
            {
                // not self
                return;
            }

            // mask == (mask | bit) holds only when the layer's bit is already in the mask, so
            // layer 8 tests bit 256. Hit and blood effects are also spaced at least 0.5 s apart.
            if(EffectLayers == (EffectLayers | (1 << collision.gameObject.layer)) && Time.time - this.lastHitTime > 0.5f)
            {
                this.lastHitTime = Time.time;
                EffectsFactory.SpawnHit(p, r);

                // spawn blood effect
                EffectsFactory.Blood(p, r);
            }

            if(KillLayers == (KillLayers | (1 << collision.gameObject.layer)))
            {
                if(ScoreActor)
                {
                    // The score actor sees the collision before Die, which then calls its Break.
                    ScoreActor.OnCollisionEnter(collision);                    
                }

                Die();
            }
        }

        /// <summary>
        /// A kill-layer trigger turns on rigidbody physics and the ragdoll utility but does not
        /// call Die, so Dead stays false and Update's zone logic keeps running.
        /// </summary>
        public void OnTriggerEnter(Collider collider)
        {
            if(KillLayers == (KillLayers | (1 << collider.gameObject.layer)))
            {
                foreach (Rigidbody rigidbody in Rigidbodies)
                {
                    rigidbody.isKinematic = false;
                    rigidbody.detectCollisions = true;
                }

                this.ragdollUtility.enabled = true;                
            }
        }

        /// <summary>
        /// Removes the solver callbacks added in Start; the IK target objects are children, so they
        /// go with the GameObject.
        /// </summary>
        protected virtual void OnDestroy()
        {
            if(this.aimIk)
            {
                this.aimIk.solver.OnPostUpdate -= OnPostAimIK;
            }

            if(this.lookAtIk)
            {
                this.lookAtIk.solver.OnPostUpdate -= OnPostLookAtIK;
            }
        }

        #endregion
    }
}
