/*
 * Returns the modules of Sequence in order. At the end it either sets Finished or, with Repeat,
 * wraps back to the first module.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Crossing.Levels.Generators
{
    public class InfiniteLevelSequencePart : InfiniteLevelPart
    {
        /// <summary>
        /// Start from beginning after the sequence is finished.
        /// </summary>
        public bool Repeat;

        public List<InfiniteLevelModule> Sequence = new List<InfiniteLevelModule>();

        private int index;

        public override void Reset()
        {
            base.Reset();
            // Rewinds to the first module for the next run.
            index = 0;
        }

        public override InfiniteLevelModule Choose()
        {
            InfiniteLevelModule module = Sequence[index];

            index++;
            // With three modules, calls return entries 0, 1 and 2. After the third, index 3
            // finishes the part, or wraps to 0 with Repeat, and then Finished is never set.
            if (index >= Sequence.Count)
            {
                if (!Repeat)
                {
                    Finished = true;
                }
                else
                {
                    index = 0;
                }
            }

            return module;
        }

        public override IEnumerable<InfiniteLevelModule> Modules()
        {
            return Unique(Sequence);
        }
    }
}
