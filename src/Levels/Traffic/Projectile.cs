/*
 * Rigidbody projectile that is launched forward in Start and explodes on its first collision,
 * passing position, radius, force and damage to EffectsFactory.Explosion.
 */
using UnityEngine;
using FullInspector;
using Crossing.Effects;

namespace Crossing.Levels.Traffic
{
    public class Projectile : BaseBehavior
    {
        public float StartingVelocity;

        public float ExplosionRadius;
        public float ExplosionForce;
        public float ExplosionDamage;

        private Rigidbody rigidbody;

        protected override void Awake()
        {
            base.Awake();
            rigidbody = GetComponentInChildren<Rigidbody>();
        }

        // Use this for initialization
        void Start () {
            // VelocityChange ignores mass, so StartingVelocity becomes the initial speed along
            // local forward.
            rigidbody.AddRelativeForce(Vector3.forward*StartingVelocity, ForceMode.VelocityChange);
        }

        private void OnCollisionEnter()
        {
            // Explode
            Destroy(gameObject);
            // Destroy takes effect at the end of the frame, so transform.position is still
            // readable here.
            EffectsFactory.Explosion(transform.position, ExplosionRadius, ExplosionForce, ExplosionDamage);
        }
    }
}
