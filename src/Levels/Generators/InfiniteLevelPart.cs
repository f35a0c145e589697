using System;
using System.Collections.Generic;
using UnityEngine;

namespace Crossing.Levels.Generators
{
    /// <summary>
    /// One stretch of the endless level; the generator asks Choose for modules until Finished is
    /// set, then calls Reset.
    /// </summary>
    public abstract class InfiniteLevelPart
    {
        /// <summary>
        /// Has never to be checked.
        /// </summary>
        [HideInInspector] public bool Finished;

        /// <summary>
        /// Try to repeat one of the first module in this part too for continuity.
        /// </summary>
        public bool RepeatAnchor;

        /// <summary>
        /// Chooses one module. If Finished will be set to true this was already the last sequence.
        /// </summary>
        public abstract InfiniteLevelModule Choose();

        /// <summary>
        /// Every distinct module this part can return, without duplicates.
        /// </summary>
        public abstract IEnumerable<InfiniteLevelModule> Modules();

        /// <summary>
        /// This method is first called at the beginning of the game.
        /// </summary>
        public virtual void Initialize()
        {
        }

        /// <summary>
        /// This method is called after Finished was set to true. 
        /// </summary>
        public virtual void Reset()
        {
            Finished = false;
        }

        /// <summary>
        /// Quick way to"uniquify" a given list.
        /// </summary>
        protected List<T> Unique<T>(IEnumerable<T> list)
        {
            // Uses Contains for each element, so this is O(n²); that is fine for short module
            // lists.
            List<T> unique = new List<T>();
            foreach (T element in list)
            {
                if (!unique.Contains(element))
                {
                    unique.Add(element);
                }
            }

            return unique;
        }
    }
}
