/*
 * Implements the pool item callbacks with empty bodies, so pooled instances react to neither
 * instantiation nor destruction.
 */
using Crossing.Levels.Traffic;
using FullInspector;
using UnityEngine;

namespace Crossing.Utility.Pools
{
    public class ParticlePooledObject : MonoBehaviour, IFastPoolItem
    {
        private void Awake()
        {
        }

        public void OnFastInstantiate()
        {
        }

        public void OnFastDestroy()
        {
        }
    }
}
