// Stand-in for the maker's cydarel.Interface.Menu: a screen state machine. It finds the
// MenuScreens under it, enters a start screen, switches screens by type or GameObject name
// (optionally playing the screens' transition tweens), keeps a history for Back, and updates the
// current screen every frame.
using System;
using System.Collections.Generic;
using cydarel.Tweening;
using UnityEngine;

namespace cydarel.Interface
{
    public class Menu : MonoBehaviour
    {
        /// <summary>
        /// Entered in Start unless a screen was entered before; none when null.
        /// </summary>
        public MenuScreen StartScreen;

        /// <summary>
        /// The screens of this menu: every MenuScreen below it (inactive ones included) whose
        /// nearest Menu above is this one. Filled in Awake.
        /// </summary>
        public List<MenuScreen> Screens = new List<MenuScreen>();

        /// <summary>
        /// Screens left by ChangeScreen, most recent last.
        /// </summary>
        [NonSerialized]
        private List<MenuScreen> history = new List<MenuScreen>();

        /// <summary>
        /// The screen that is entered (null before the first entry).
        /// </summary>
        [field: NonSerialized]
        public MenuScreen CurrentScreen { get; private set; }

        protected virtual void Awake()
        {
            Screens.Clear();
            foreach (MenuScreen screen in GetComponentsInChildren<MenuScreen>(true))
            {
                if (OwnerOf(screen) == this)
                {
                    Screens.Add(screen);
                }
            }
            foreach (MenuScreen screen in Screens)
            {
                if (screen != CurrentScreen)
                {
                    screen.gameObject.SetActive(false);
                }
            }
        }

        public virtual void Start()
        {
            if (CurrentScreen == null && StartScreen != null)
            {
                Enter(StartScreen, false, false);
            }
        }

        protected virtual void Update()
        {
            if (CurrentScreen != null)
            {
                CurrentScreen.StateUpdate();
            }
        }

        /// <summary>
        /// Enters the first screen of type T; with transition, the screens' exit and enter tweens
        /// play. Returns the screen (null, with a warning, when there is none). Changing to the
        /// current screen does nothing.
        /// </summary>
        public MenuScreen ChangeScreen<T>(bool transition = false) where T : MenuScreen
        {
            MenuScreen screen = Screens.Find(s => s != null && s is T);
            if (screen == null)
            {
                Debug.LogWarning(name + ": no screen of type " + typeof(T).Name);
                return null;
            }
            return Enter(screen, transition, true);
        }

        /// <summary>
        /// Enters the screen whose GameObject has the given name; otherwise like ChangeScreen&lt;T&gt;.
        /// </summary>
        public MenuScreen ChangeScreen(string name, bool transition = false)
        {
            MenuScreen screen = Screens.Find(s => s != null && s.name == name);
            if (screen == null)
            {
                Debug.LogWarning(this.name + ": no screen named " + name);
                return null;
            }
            return Enter(screen, transition, true);
        }

        /// <summary>
        /// Returns to the screen left most recently (with transition); stays when there is none.
        /// </summary>
        public MenuScreen Back()
        {
            while (history.Count > 0)
            {
                MenuScreen screen = history[history.Count - 1];
                history.RemoveAt(history.Count - 1);
                if (screen != null)
                {
                    return Enter(screen, true, false);
                }
            }
            return CurrentScreen;
        }

        private Menu OwnerOf(MenuScreen screen)
        {
            Transform t = screen.transform.parent;
            while (t != null)
            {
                Menu menu = t.GetComponent<Menu>();
                if (menu != null)
                {
                    return menu;
                }
                t = t.parent;
            }
            return null;
        }

        private MenuScreen Enter(MenuScreen next, bool transition, bool remember)
        {
            if (next == CurrentScreen)
            {
                return next;
            }

            MenuScreen previous = CurrentScreen;
            if (remember)
            {
                // Returning to a screen that is in the history drops it and what followed it.
                int index = history.IndexOf(next);
                if (index >= 0)
                {
                    history.RemoveRange(index, history.Count - index);
                }
                if (previous != null)
                {
                    history.Add(previous);
                }
            }

            if (previous != null)
            {
                CurrentScreen = null;
                previous.StateExit();
                Hide(previous, transition);
                if (CurrentScreen != null)
                {
                    // StateExit switched screens itself; carry on from there.
                    return Enter(next, transition, false);
                }
            }

            CurrentScreen = next;
            StopTransition(next);
            next.gameObject.SetActive(true);
            if (!next.initialized)
            {
                next.initialized = true;
                next.Initialize(this);
            }
            next.StateEnter();
            if (CurrentScreen != next)
            {
                return CurrentScreen;
            }

            if (transition)
            {
                PlayTransition(next, next.EnterTweens, () =>
                {
                    if (CurrentScreen == next)
                    {
                        next.StateReady();
                    }
                });
            }
            else
            {
                next.StateReady();
            }
            return next;
        }

        private void Hide(MenuScreen screen, bool transition)
        {
            if (transition)
            {
                PlayTransition(screen, screen.ExitTweens, () =>
                {
                    if (screen != null && CurrentScreen != screen)
                    {
                        screen.gameObject.SetActive(false);
                    }
                });
            }
            else
            {
                StopTransition(screen);
                screen.gameObject.SetActive(false);
            }
        }

        private void PlayTransition(MenuScreen screen, List<GoTweenSetup> setups, Action done)
        {
            StopTransition(screen);
            List<GoTween> tweens = new List<GoTween>();
            foreach (GoTweenSetup setup in setups)
            {
                if (setup != null)
                {
                    tweens.AddRange(setup.CreateTweens());
                }
            }
            if (tweens.Count == 0)
            {
                done();
                return;
            }

            GoTweenFlow flow = new GoTweenFlow(new GoTweenCollectionConfig().setUpdateType(screen.UpdateType));
            foreach (GoTween tween in tweens)
            {
                flow.insert(tween.delay, tween);
            }
            flow.setOnCompleteHandler(f =>
            {
                if (screen.transition == flow)
                {
                    screen.transition = null;
                    screen.InTransition = false;
                }
                done();
            });
            screen.transition = flow;
            screen.InTransition = true;
            Go.addTween(flow);
            flow.play();
        }

        private void StopTransition(MenuScreen screen)
        {
            if (screen.transition != null)
            {
                screen.transition.destroy();
                screen.transition = null;
            }
            screen.InTransition = false;
        }
    }
}
