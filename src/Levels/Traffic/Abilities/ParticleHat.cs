/*
 * Ability that spawns a randomly chosen prefab at Origin and, by default, parents it there so it
 * moves with Origin. Origin falls back to this object's transform when unset.
 */
using UnityEngine;

using Crossing.Effects;

namespace Crossing.Levels.Traffic.Abilities
{
    public class ParticleHat : Ability
    {
        [Header("Particle Hat")]
        public Transform Origin;
        public GameObject[] Prefabs;
        public bool ParentUnderOrigin = true;
        public float DestroyTime = 5f;

        protected override void Start()
        {
            base.Start();

            if (!Origin)
            {
                Origin = transform;
            }
        }

        public override void Power()
        {
            // With an empty array, the cooldown still starts but nothing spawns.
            if (Prefabs.Length <= 0)
            {
                return;
            }

            var prefab = Prefabs[Random.Range(0, Prefabs.Length)];
            var effect = EffectsFactory.Spawn(prefab, Origin.position, Origin.rotation, DestroyTime);

            if (ParentUnderOrigin)
            {
                effect.transform.SetParent(Origin);
            }
        }
    }
}
