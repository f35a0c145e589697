/*
 * Base for AI-driven traffic cars. Awake switches the controller to AI input. Update derives
 * DesiredSpeed from the default or the current SpeedZone, and despawns crashed cars once they
 * leave the Near and Front zones. Control lays crash and parking braking over the inherited
 * inputs.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace Crossing.Levels.Traffic
{
    public abstract class TrafficCar : Car
    {
        [Header("Traffic Car")]
        public bool Parked;
        public float CrashDamage;
        public bool StopOnCrash;
        [FormerlySerializedAs("DesiredSpeed")]
        public float DefaultDesiredSpeed;
        public float DesiredSpeed;
        public float DesiredSpeedTolerance = 5f;
        public float AlertScore;
        public SpeedZone SpeedZone;

        [Header("Traffic Car Debug")]
        public bool Crashed;

        protected TrafficCar()
        {
        }

        protected override void Awake()
        {
            base.Awake();
            if (CarController)
            {
                CarController.AIController = true;
                CarController.autoReverse = false;
            }
        }

        protected override void Start()
        {
            base.Start();
        }

        protected override void Update()
        {
            base.Update();
            // DesiredSpeed is rebuilt every frame, so a SpeedZone overrides it only while
            // assigned, and the default returns after the car leaves.
            DesiredSpeed = DefaultDesiredSpeed;
            if (SpeedZone)
            {
                DesiredSpeed = SpeedZone.Speed;
            }
            if (Crashed && Registry && (!Registry.InZone(LevelZone.ZoneType.Near) && !Registry.InZone(LevelZone.ZoneType.Front)))
            {
                Despawn();
            }
        }

        protected override void Control()
        {
            base.Control();
            if (Crashed && StopOnCrash && CarController && CarController.engineRunning)
            {
                // Brakes fully above speed 1 and releases below it, easing at 10 times deltaTime,
                // so a crashed car comes to rest with no gas.
                BrakeInput = Mathf.Lerp(BrakeInput, CarController.speed > 1f ? 1f : 0f, 10f*Time.deltaTime);
                HandbrakeInput = 0f;
                GasInput = 0f;
            }
            // Parked is applied last, so it overrides the crash response.
            if (Parked)
            {
                BrakeInput = 1f;
                HandbrakeInput = 1f;
                GasInput = 0f;
            }
        }

        public override void Despawn()
        {
            base.Despawn();
            Destroy(gameObject);
        }

        protected override void OnCollisionEnter(Collision collision)
        {
            base.OnCollisionEnter(collision);

            // Once accumulated Damage exceeds CrashDamage the car counts as crashed; nothing here
            // clears the flag.
            if (Damage > CrashDamage)
            {
                Crashed = true;
            }
        }

        public virtual void OnTriggerEnter(Collider collider)
        {
            SpeedZone zone = collider.GetComponent<SpeedZone>();
            if (zone)
            {
                SpeedZone = zone;
            }
        }

        public virtual void OnTriggerExit(Collider collider)
        {
            SpeedZone zone = collider.GetComponent<SpeedZone>();
            // The zone is cleared only when leaving the one currently held, so after entering an
            // overlapping second zone, leaving the first keeps the second.
            if (SpeedZone == zone)
            {
                SpeedZone = null;
            }
        }
    }
}
