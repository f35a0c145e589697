/*
 * Spawn instantiates one randomly chosen prefab from GoalPrefabs as a child of this object. The
 * clone keeps the prefab's name and sits at the local origin with no rotation.
 */
using System;
using Crossing.Levels.Generators;
using Crossing.Levels.Goals;
using UnityEngine;

namespace Crossing.Levels.Goals
{
    public class GoalSpawn : MonoBehaviour
    {
        public string Name;
        public GameObject[] GoalPrefabs;

        void Start()
        {
        }

        public void Spawn()
        {
            // GoalPrefabs must be non-empty; integer Range excludes Length, so any index can be
            // picked.
            GameObject random = GoalPrefabs[UnityEngine.Random.Range(0, GoalPrefabs.Length)];
            GameObject spawned = Instantiate(random);
            spawned.name = random.name;
            // SetParent with false keeps the clone's local values, which the next two lines then
            // zero.
            spawned.transform.SetParent(transform, false);
            spawned.transform.localPosition = Vector3.zero;
            spawned.transform.localRotation = Quaternion.identity;
        }

        void OnDestroy()
        {
        }
    }
}
