/*
 * Ability that fires Projectile backwards out of the barrel, spawning it and a muzzle flash facing
 * along the barrel's negative forward axis.
 */
using FullInspector;
using UnityEngine;

using Crossing.Effects;

namespace Crossing.Levels.Traffic.Abilities
{
    public class Fire : Ability
    {
        [InspectorCategory("Setup")]
        public Transform Barrel;
        [InspectorCategory("Setup")]
        public float BarrelLength;
        [InspectorCategory("Setup")]
        public GameObject Projectile;

        public override void Power()
        {
            // Offset backwards by BarrelLength; for example, a length of 2 puts the spawn point 2
            // units behind the Barrel transform.
            var position = Barrel.position - Barrel.forward * BarrelLength;
            var rotation = Quaternion.LookRotation(-Barrel.forward);

            EffectsFactory.Spawn(Projectile, position, rotation, 5f);
            EffectsFactory.SpawnMuzzleFlash(position, rotation);
        }
    }
}
