// The end of the run: the game over, leaderboard and share screens' parts, the photo prefab, the
// replay recorder and small debug components in the main scene; in Stunt Zero the level timer, the
// scripted intro and outro with their people, game-over areas (the ramp's edge and below the
// whole level) and a goal whose completion ends the run.
using Crossing.Interface;
using Crossing.Levels;
using Crossing.Levels.Dialogs;
using Crossing.Levels.Goals;
using Crossing.Levels.Interface;
using Crossing.Levels.Pedestrians;
using Crossing.Levels.Powerups;
using Crossing.Levels.Replays;
using Crossing.Levels.Traffic;
using Crossing.Services;
using Crossing.Utility;
using UnityEngine;
using UnityEngine.UI;

namespace Crossing.Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// Filled in by AddPrefabsEndOfRun; AddToMainEndOfRun reads its gameObject for the share
        /// screen, so the prefab must be built before the main scene is.
        /// </summary>
        public static ScorePhoto PhotoPrefab;

        static partial void AddPrefabsEndOfRun()
        {
            GameObject photo = Make.Ui("Photo", Make.PrefabRoot, typeof(ScorePhoto), typeof(PhotoButton));
            ScorePhoto score = photo.GetComponent<ScorePhoto>();
            // Make.Fill runs before the lines below read score.Photo and score.Text, so the
            // screen's public UI fields left empty already have elements made for them.
            Make.Fill(score);
            score.Photo.gameObject.AddComponent<AspectRatioFitter>();
            score.SavingTitle = "Saving {0:0}%";
            // The PhotoButton was already added by Make.Ui above, so Make.Add finds that one and
            // only applies these settings. The button reuses the photo's own image and text.
            Make.Add<PhotoButton>(photo, b =>
            {
                b.Image = score.Photo;
                b.Text = score.Text;
                b.PhotoMaxRotation = 8f;
                b.TextMaxRotation = 4f;
            });
            PhotoPrefab = score;

            // Every player car gets the same intro lines. If a car already has an IntroDialog,
            // Make.Add reuses it and these values overwrite its own.
            foreach (PlayerCar car in PlayerCars)
            {
                Make.Add<IntroDialog>(car.gameObject, d =>
                {
                    d.MinSpeakTime = 1f;
                    d.MaxSpeakTime = 2f;
                    d.Lines = new[] { "Buckle up!", "Where to, boss?" };
                    d.ExitLines = new[] { "Here we go!" };
                });
            }
        }

        static partial void AddToMainEndOfRun(GameMenu menu)
        {
            Object.FindObjectOfType<PhotoAlbum>().Size = 32;
            ServiceManager services = Object.FindObjectOfType<ServiceManager>();
            // These keys are the same LeaderboardName values that RegisterLevels gives the City
            // and Stunt levels, so each level's scores show under its own title.
            services.LeaderboardDefinitions[LeaderboardName.Infinite] = new LeaderboardDefinition { Title = "Downtown high scores" };
            services.LeaderboardDefinitions[LeaderboardName.StuntZero] = new LeaderboardDefinition { Title = "Stunt Zero high scores" };

            // The search passes true so that inactive screens are found too. Each of the three
            // screens scales up to full size on entering and down to zero on leaving, each tween
            // taking 0.3 s as set in ScaleTween.
            foreach (cydarel.Interface.MenuScreen screen in new cydarel.Interface.MenuScreen[] { menu.GetComponentInChildren<GameOverScreen>(true), menu.GetComponentInChildren<LeaderboardScreen>(true), menu.GetComponentInChildren<ShareScreen>(true) })
            {
                screen.EnterTweens.Add(ScaleTween(screen.transform, Vector3.one));
                screen.ExitTweens.Add(ScaleTween(screen.transform, Vector3.zero));
            }
            ShareScreen share = menu.GetComponentInChildren<ShareScreen>(true);
            // PhotoPrefab is static and set in AddPrefabsEndOfRun. If that has not run, reading
            // gameObject on null throws here.
            share.PhotoPrefab = PhotoPrefab.gameObject;
            Transform game = menu.GetComponentInChildren<GameScreen>(true).transform;
            Make.Ui("TouchHint", game, typeof(Text), typeof(MobileVisible)).GetComponent<Text>().text = "Hold the pedals, tilt to steer";
            Make.Ui("FrameTime", game, typeof(Text), typeof(FrameTimeText));

            // The modal menu is a sibling of the main menu under the same canvas, not a child of
            // it, so its screens sit beside the main menu's screens.
            Transform canvas = menu.transform.parent;
            GameObject modal = Make.Ui("ModalMenu", canvas);
            cydarel.Interface.Menu modalMenu = Make.Add<cydarel.Interface.Menu>(modal);
            // An EmptyScreen, renamed "None", is the starting screen, so the modal menu shows
            // nothing until it changes to another screen such as the loading screen added next.
            modalMenu.StartScreen = Screen<EmptyScreen>(modal.transform);
            modalMenu.StartScreen.name = "None";
            Screen<Interface.Modal.LoadingScreen>(modal.transform);

            GameObject carousel = Make.Ui("LevelCarousel", menu.GetComponentInChildren<LevelsScreen>(true).transform, typeof(ScrollRect));
            RectTransform content = (RectTransform)Make.Ui("Content", carousel.transform).transform;
            // The ScrollRect only scrolls the transform set as its content, so the cards go under
            // Content rather than under the carousel.
            carousel.GetComponent<ScrollRect>().content = content;
            for (int i = 0; i < Levels.Count; i++)
            {
                // Cards are spaced 150 units apart on x in registration order. The first level
                // sits at x 0 and the second at x 150.
                Make.Ui("Card " + Levels[i].Instance.LevelName, content, typeof(Image)).transform.localPosition = new Vector3(150f * i, 0f, 0f);
            }
            Make.Add<Carousel>(carousel, c =>
            {
                c.MaxDistance = 40000f;
                c.MaxScale = 1.5f;
            });

            Make.Object("ReplayRecorder", null, typeof(ReplayRecorder));
            Make.Add<MemoryHog>(Make.Object("MemoryHog"), h => h.SizeInMb = 4);
        }

        static partial void AddToLevelEndOfRun(Transform level, LevelInfo info)
        {
            // Only the scene named "Stunt" goes past this point. The City scene returns at once,
            // so none of the stunt pieces below are built for it.
            if (info.SceneName != "Stunt")
            {
                return;
            }
            // The current time starts equal to the starting time, so the run begins with the full
            // 60 seconds.
            Make.Add<LevelTimer>(level.gameObject, t =>
            {
                t.StartingTime = 60f;
                t.CurrentTime = 60f;
                t.Enabled = true;
            });
            // BuildLevel makes the LevelOutroScreen before it calls this method, so the search,
            // which includes inactive objects, finds it.
            level.GetComponentInChildren<LevelOutroScreen>(true).Reason = "Stunt park cleared";

            Person<PlayerPedestrian>("Driver", level, new Vector3(-2f, 0f, 2f), null).gameObject.AddComponent<EnterCarOnLevelEnter>();
            // Each event names a method on ScriptedSequenceTools, which sits on the same object as
            // the Animator. Its string packs the names of the people and the text, split by ';'.
            // The float carries a duration, 2 s for each line spoken. The Stop clip has a length
            // of 0.
            GameObject intro = Sequence("IntroSequence", level, Vector3.zero,
                Clip("Intro", 4f,
                    Event(0.5f, "ChangeCameraPosition", "Goal"),
                    Event(1f, "PedestrianLookAt", "Coach;Fan;player"),
                    Event(1.5f, "PedestrianSpeak", "Coach;Welcome to Stunt Zero!", 2f),
                    Event(2.5f, "PedestrianSpeak", "Fan;Show us a flip!", 2f),
                    Event(3f, "PedestrianTurnOffSpeaking", "Fan")),
                Clip("Stop", 0f));
            intro.AddComponent<ScriptedSequenceIntro>();
            // Coach and Fan must keep these names because the intro events above refer to them by
            // name.
            Person<Pedestrian>("Coach", intro.transform, new Vector3(4f, 0f, 12f), null);
            Person<Pedestrian>("Fan", intro.transform, new Vector3(-4f, 0f, 12f), null);

            // The Finish sequence stands 150 units down the level. Its clips are listed Stop
            // first, then Outro.
            GameObject outro = Sequence("Finish", level, new Vector3(0f, 0f, 150f),
                Clip("Stop", 0f),
                Clip("Outro", 3f,
                    Event(0.5f, "PedestrianLookAt", "Judge;player"),
                    Event(1f, "PedestrianSpeak", "Judge;Clean run!", 2f),
                    Event(2f, "ChangeCameraPosition", "Slomo")));
            // The trigger box is put on the Finish object itself. It is 30 wide, 4 high and 4
            // deep, and its bottom rests on the Finish position.
            Trigger(outro, new Vector3(30f, 4f, 4f));
            Make.Add<ScriptedSequenceOutro>(outro, o =>
            {
                // The marker is a child of Finish, so it sits 5 units right and 8 units ahead of
                // the finish line.
                o.PlayerMarker = Make.Object("PlayerMarker", outro.transform, new Vector3(5f, 0f, 8f)).transform;
                o.LeaveCarDelay = 1f;
            });
            // The outro events call on "Judge" by this name.
            Person<Pedestrian>("Judge", outro.transform, new Vector3(-5f, 0f, 8f), null);

            // The box is centred at x 27, so it spans x 24 to 30 and z 10 to 110, from the ground
            // up to a height of 4.
            Trigger("Ramp edge", level, new Vector3(27f, 0f, 60f), new Vector3(6f, 4f, 100f)).AddComponent<GameOverArea>().Reason = "Off the edge";
            // The bottom of the box is at y -30 and it reaches up to y -20. Across 10000 by 10000
            // it catches anything that falls below the level.
            Trigger("Below the level", level, new Vector3(0f, -30f, 0f), new Vector3(10000f, 10f, 10000f)).AddComponent<GameOverArea>().Reason = "Off the edge";

            GameObject trophy = Make.Object("Trophy", level, new Vector3(-12f, 0f, 60f));
            // The Cup trigger is 4 by 3 by 4 and stands at the trophy's origin. It pays 25 coins.
            Make.Add<Coin>(Trigger("Cup", trophy.transform, Vector3.zero, new Vector3(4f, 3f, 4f)), c => c.Coins = 25);
            // The Announcer is named here because the goal's completion dialog uses "Announcer" as
            // an actor.
            Person<Pedestrian>("Announcer", trophy.transform, new Vector3(3f, 0f, 3f), null);
            Make.Add<PowerupPickupGoalStep>(Make.Object("TrophyGoal", level), s =>
            {
                s.Name = "Trophy";
                s.Payload = trophy.transform;
                s.TitleLine = "Trophy";
                // With this flag set, collecting the trophy ends the run with the message below.
                s.GameOverOnComplete = true;
                s.GameOverMessage = "Trophy collected";
                s.DialogOnComplete = new ScriptedDialog();
                s.DialogOnComplete.Lines.Add(new ScriptedDialog.ScriptedDialogLine { Actor = "Announcer", Line = "We have a winner!", Duration = 1f, Delay = 1f });
                s.DialogOnComplete.Lines.Add(new ScriptedDialog.ScriptedDialogLine { Actor = "player", Line = "Too easy.", Duration = 1f, Delay = 1f });
            });

            GameObject photoCamera = Make.Object("PhotoCamera", level, new Vector3(12f, 8f, 40f), typeof(Camera));
            // The camera renders into a 64 by 36 texture with a 16-bit depth buffer. That is a
            // 16:9 aspect.
            photoCamera.GetComponent<Camera>().targetTexture = new RenderTexture(64, 36, 16);
            photoCamera.AddComponent<PhotoCamera>();
            photoCamera.AddComponent<CameraDebug>();

            // AudioClip.Create is given 44100 × 20 samples at 44100 Hz, which makes a two-channel
            // clip 20 seconds long that is not streamed.
            Make.Add<MusicPlayer>(Make.Object("Music (test copy)", level, typeof(AudioSource)), m => m.Playlist.Add(AudioClip.Create("Stunt theme", 44100 * 20, 2, 44100, false)));
        }

        /// <summary>A trigger box standing on the ground at a local position.</summary>
        private static GameObject Trigger(string name, Transform parent, Vector3 position, Vector3 size)
        {
            // This overload makes the named object at a local position under the parent, then
            // gives it the box through the overload below.
            return Trigger(Make.Object(name, parent, position), size);
        }

        private static GameObject Trigger(GameObject go, Vector3 size)
        {
            Make.Add<BoxCollider>(go, b =>
            {
                b.isTrigger = true;
                // The centre is raised by half the height, so the box's bottom sits on the
                // object's origin. A size.y of 4 puts the centre at 2 and the box spans 0 to 4.
                b.center = new Vector3(0f, size.y / 2f, 0f);
                b.size = size;
            });
            return go;
        }

        /// <summary>An animated sequence: its animator's controller holds the clips; the tools receive their events.</summary>
        private static GameObject Sequence(string name, Transform parent, Vector3 position, params AnimationClip[] clips)
        {
            GameObject go = Make.Object(name, parent, position, typeof(ScriptedSequenceTools));
            // The Animator and its events live on the same object as ScriptedSequenceTools, so the
            // events named in the clips reach that component.
            go.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController(name, clips);
            return go;
        }

        private static AnimationClip Clip(string name, float length, params AnimationEvent[] events)
        {
            // The length is set directly, because these clips carry no curves and only events.
            AnimationClip clip = new AnimationClip { name = name, length = length };
            clip.events = events;
            return clip;
        }

        private static AnimationEvent Event(float time, string function, string text, float value = 0f)
        {
            // Events that show no duration leave the float parameter at 0.
            return new AnimationEvent { time = time, functionName = function, stringParameter = text, floatParameter = value };
        }
    }
}
