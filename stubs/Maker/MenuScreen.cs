// Stand-in for the maker's cydarel.Interface.MenuScreen: one screen of a Menu. The menu calls
// Initialize once before the first entry, then StateEnter, StateReady (after the enter
// transition), StateUpdate every frame while it is current, and StateExit when another screen
// takes over; its GameObject is active only while it is current (or playing its exit tweens).
using System;
using System.Collections.Generic;
using cydarel.Tweening;
using UnityEngine;

namespace cydarel.Interface
{
    public class MenuScreen : MonoBehaviour
    {
        /// <summary>
        /// Update type of this screen's transition tweens; screens also use it for their own flows.
        /// </summary>
        public GoUpdateType UpdateType = GoUpdateType.TimeScaleIndependentUpdate;

        /// <summary>
        /// Played when the screen is entered with a transition; StateReady follows their end.
        /// </summary>
        public List<GoTweenSetup> EnterTweens = new List<GoTweenSetup>();

        /// <summary>
        /// Played when the screen is left with a transition; the screen hides after their end.
        /// </summary>
        public List<GoTweenSetup> ExitTweens = new List<GoTweenSetup>();

        [NonSerialized]
        internal bool initialized;

        [NonSerialized]
        internal GoTweenFlow transition;

        /// <summary>
        /// The menu this screen belongs to (set by Initialize).
        /// </summary>
        [field: NonSerialized]
        public Menu Menu { get; private set; }

        /// <summary>
        /// True while the screen's enter or exit tweens are playing.
        /// </summary>
        [field: NonSerialized]
        public bool InTransition { get; internal set; }

        /// <summary>
        /// Called once, before the first entry; screens wire their buttons here.
        /// </summary>
        public virtual void Initialize(Menu menu)
        {
            Menu = menu;
        }

        /// <summary>
        /// The screen became current (its GameObject is active).
        /// </summary>
        public virtual void StateEnter()
        {
        }

        /// <summary>
        /// The enter transition has finished (right after StateEnter when there is none).
        /// </summary>
        public virtual void StateReady()
        {
        }

        /// <summary>
        /// Every frame while the screen is current, transitions included.
        /// </summary>
        public virtual void StateUpdate()
        {
        }

        /// <summary>
        /// Another screen is taking over.
        /// </summary>
        public virtual void StateExit()
        {
        }
    }
}
