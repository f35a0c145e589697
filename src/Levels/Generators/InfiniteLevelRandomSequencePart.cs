/*
 * Picks random modules from Pool until a random count, drawn between MinLimit and MaxLimit
 * inclusive, has been chosen. It then sets Finished. Reset draws a new limit and clears the count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Crossing.Levels.Generators
{
    public class InfiniteLevelRandomSequencePart : InfiniteLevelPart
    {
        [Header("Random Sequence")] 
        /// <summary>
        /// Min amount of modules.
        /// </summary>
        public int MinLimit;

        /// <summary>
        ///  Max amount of modules.
        /// </summary>
        public int MaxLimit;

        public bool DisableImmediateRepeat;

        public List<InfiniteLevelModule> Pool = new List<InfiniteLevelModule>();
        
        private int limit;
        private int count;
        private InfiniteLevelModule lastModule;

        public override void Initialize()
        {
            base.Initialize();
            // Integer Random.Range excludes its maximum, so the +1 makes MaxLimit reachable. For
            // example, Min 2 and Max 4 gives a limit of 2, 3 or 4.
            limit = UnityEngine.Random.Range(MinLimit, MaxLimit + 1);
        }

        public override void Reset()
        {
            base.Reset();
            limit = UnityEngine.Random.Range(MinLimit, MaxLimit + 1);
            count = 0;
        }

        public override InfiniteLevelModule Choose()
        {
            // Pool must hold at least one module.
            InfiniteLevelModule module = Pool[UnityEngine.Random.Range(0, Pool.Count)];
            if (DisableImmediateRepeat && Pool.Count >= 2)
            {
                // Rerolls until the pick differs from the previous one. The count check keeps a
                // one-entry pool out of this loop.
                while (module == lastModule)
                {
                    module = Pool[UnityEngine.Random.Range(0, Pool.Count)];
                }
            }

            lastModule = module;

            count++;
            // The count is only cleared by Reset. A limit of 0 or less finishes on the first call.
            if (count >= limit)
            {
                Finished = true;
            }

            return module;
        }

        public override IEnumerable<InfiniteLevelModule> Modules()
        {
            return Unique(Pool);
        }
    }
}
