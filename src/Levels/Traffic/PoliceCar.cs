/*
 * Police car that drives its inherited waypoint route until the player is wanted enough and in
 * clear sight, then steers straight at the player at full gas. Control picks between pursuit and
 * the inherited driving on every call. Collisions with player layers are counted. After one has
 * happened, the car holds the handbrake and calls SpawnPolicemen on every Update while nearly
 * stopped. SpawnPolicemen also runs when the car begins exploding, through the listener added in
 * Start and removed in Despawn.
 */
using Crossing.Interface;
using cydarel.Utilities;
using UnityEngine;

namespace Crossing.Levels.Traffic
{
    public class PoliceCar : WaypointCar
    {
        [Header("Police")]
        public LayerMask PlayerVisionBlockLayers;

        public LayerMask PlayerLayers;
        public float MaxPlayerVisionDistance;

        public float PolicemanLeaveDelay;
        public float PolicemanLeaveMaxPlayerDistance;

        public int MinStarsForPursuit;

        /// <summary>
        /// Counts collisions with objects on PlayerLayers. Nothing here lowers it, so once it is
        /// above zero the car keeps its stopping behaviour.
        /// </summary>
        private int playerCrashCount;

        private bool wantToSpawn;

        protected override void Start()
        {
            base.Start();
            OnBeginExploding.AddListener(SpawnPolicemen);
        }

        protected override void Update()
        {
            base.Update();

            if (PlayerCar.Instance)
            {
                // A speed below 1 means the car has nearly come to rest after touching the player,
                // and SpawnPolicemen runs on every frame this holds.
                if (playerCrashCount > 0 && CarController.speed < 1f && !Exploded)
                {
                    SpawnPolicemen();
                }
            }
        }

        public override void Despawn()
        {
            OnBeginExploding.RemoveListener(SpawnPolicemen);
            base.Despawn();
            Destroy(gameObject);
        }

        protected override void Control()
        {
            // CurrentWantedStar is -1 when no star is active, so even a MinStarsForPursuit of 0
            // needs the first star; without a controller the value stays 0.
            int wantedStars = 0;
            if (PoliceController.Instance)
            {
                wantedStars = PoliceController.Instance.CurrentWantedStar;
            }

            bool playerVisible = false;
            Vector3 dirToPlayer = Vector3.zero;
            if (wantedStars >= MinStarsForPursuit && PlayerCar.Instance)
            {
                // Distance is measured between the two centres of mass, and the ray starts at this
                // car's centre, so only colliders on PlayerVisionBlockLayers between them hide the
                // player.
                Vector3 toPlayer = PlayerCar.Instance.CarController.COM.position -
                                       CarController.COM.position;
                float dist = toPlayer.magnitude;

                dirToPlayer = toPlayer.normalized;
                if (dist < MaxPlayerVisionDistance)
                {
                    Ray ray = new Ray(CarController.COM.position, dirToPlayer);
                    if (!Physics.Raycast(ray, dist, PlayerVisionBlockLayers))
                    {
                        playerVisible = true;
                    }
                }
            }

            if (wantedStars >= MinStarsForPursuit && playerVisible && !Crashed)
            {
                //steer to player
                float currentAngle =
                    Mathf.Atan2(transform.forward.z, transform.forward.x) * Mathf.Rad2Deg;
                float desiredAngle =
                    Mathf.Atan2(dirToPlayer.z, dirToPlayer.x) * Mathf.Rad2Deg;
                float dAngle = Mathf.DeltaAngle(currentAngle, desiredAngle);
                float steerAngleMax = CarController.steerAngle;
                // Atan2(z, x) angles grow counter-clockwise seen from above, hence the negated
                // sign. Example: steerAngle 30 and dAngle 15 give steering 0.5, while 45 clamps to
                // full lock.
                SteeringInput = Mathf.Clamp01(Mathf.Abs(dAngle) / steerAngleMax) * -Mathf.Sign(dAngle);
                GasInput = 1f;

                BrakeInput = 0f;
                HandbrakeInput = 0f;

                if (playerCrashCount > 0)
                {
                    GasInput = 0f;
                    HandbrakeInput = 1f;
                }
            }
            else
            {
                base.Control();
            }
        }

        protected override void OnCollisionEnter(Collision collision)
        {
            base.OnCollisionEnter(collision);

            // OR-ing the collider's layer bit into the mask leaves the mask unchanged only if that
            // bit was already set. For example, layer 9 matches a mask containing bit 9.
            if (PlayerLayers == (PlayerLayers | 1 << collision.gameObject.layer))
            {
                playerCrashCount++;
            }
        }

        private void SpawnPolicemen()
        {
            RemoveAllPassangers(0.5f);
        }
    }
}
