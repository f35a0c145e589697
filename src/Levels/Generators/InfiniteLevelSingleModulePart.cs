/*
 * A part that yields its single Module. Each Choose also finishes the part, so it always lasts one
 * pick.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Crossing.Levels.Generators
{
    public class InfiniteLevelSingleModulePart : InfiniteLevelPart
    {
        /// <summary>
        /// Module to spawn next.
        /// </summary>
        public InfiniteLevelModule Module;

        public override InfiniteLevelModule Choose()
        {
            Finished = true;
            return Module;
        }

        public override IEnumerable<InfiniteLevelModule> Modules()
        {
            return new List<InfiniteLevelModule>(new[] {Module});
        }
    }
}
