/*
 * Drives a transition screen that loads a level behind a fade. On entry it records a real-time
 * start, reports the screen, switches the global state to Loading and shows a random hint. After
 * the fade-out completes it loads NextLevel, or the default level when NextLevel is empty, then
 * optionally switches to NextScreen and fades back in. Each frame the hint panel shows only for
 * levels other than the menu level, and on exit the elapsed load time is reported in milliseconds.
 */
using System;
using Crossing.Levels;
using FullInspector;
using cydarel.Interface;
using UnityEngine;
using UnityEngine.UI;

namespace Crossing.Interface
{
    public class LoadingScreen : MenuScreen
    {
        [Serializable]
        public class Hint
        {
            [InspectorTextArea(30)]
            public string Text;
            public string Title = "Pro tip:";
        }

        [InspectorCategory("Setup")]
        public string NextScreen;
        
        [InspectorCategory("Setup")]
        public string NextLevel;

        [InspectorCategory("Setup")]
        public GameObject HintParent;

        [InspectorCategory("Setup")]
        public Text HintText;
        
        [InspectorCategory("Setup")]
        public Text HintTitleText;

        [InspectorCategory("Setup")]
        public Hint[] Hints;
        
        private float startLoadingTime;
        
        public override void StateEnter()
        {
            base.StateEnter();

            // Real time is used so the measurement ignores time scale; StateExit subtracts this
            // value to get the load duration.
            startLoadingTime = Time.realtimeSinceStartup;
            
            SA.Analytics.Google.Manager.Client.SendScreenHit("loading");
            
            StateManager.Instance.Change(State.Loading);

            if (HintParent && HintText && HintTitleText && Hints.Length > 0)
            {
                // Random.Range with integer arguments excludes the upper bound, so the index runs
                // from 0 to Length-1.
                var hint = Hints[UnityEngine.Random.Range(0, Hints.Length)];
                HintText.text = hint.Text;
                HintTitleText.text = hint.Title;
            }
            
            Fade.Instance.FadeOut().Then(() =>
            {
                var promise = !string.IsNullOrEmpty(NextLevel)
                    ? LevelParent.Instance.Load(NextLevel)
                    : LevelParent.Instance.LoadDefault();

                promise.Then(() =>
                {
                    if (!string.IsNullOrEmpty(NextScreen))
                    {
                        Menu.ChangeScreen(NextScreen, true);
                    }

                    Fade.Instance.FadeIn();
                });
            });
        }

        public override void StateUpdate()
        {
            base.StateUpdate();

            if (HintParent && HintText)
            {
                var showHint = NextLevel != LevelParent.Instance.MenuLevel.Instance.LevelName && NextLevel != String.Empty;
                HintParent.SetActive(showHint);
            }
        }

        public override void StateExit()
        {
            base.StateExit();
            
            float time2Load = Time.realtimeSinceStartup - startLoadingTime;
            // Seconds become whole milliseconds, e.g. 2.3456 s gives 2346.
            SA.Analytics.Google.Manager.Client.SendUserTimingHit ("loading", "level", Mathf.RoundToInt(time2Load * 1000), NextLevel);
        }
    }
}
