/*
 * End-to-end tests that start the game through the Game driver, play the Stunt level and check how
 * a run ends: game-over reasons, the leaderboard, share and GIF saving, intro and outro sequences,
 * the level timer, music, replays and several small components. The private helpers build on each
 * other: Start boots the game to MainScreen, Enter goes through the levels list and the intro to
 * GameScreen, and Play does both. Screen<T> waits for a menu screen, and Find and DriveInto place
 * the player car in named parts of the loaded level. Game.Do runs command strings such as clicks,
 * key and axis changes and waits in frames or seconds, while RunUntil steps frames until a
 * condition holds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Crossing.Cameras;
using Crossing.Effects;
using Crossing.Interface;
using Crossing.Levels;
using Crossing.Levels.Interface;
using Crossing.Levels.Pedestrians;
using Crossing.Levels.Replays;
using Crossing.Levels.Traffic;
using Crossing.Services;
using Crossing.Utility;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Crossing.Tests
{
    public class EndOfRunTests : IDisposable
    {
        /// <summary>
        /// xUnit disposes the class after each test; Start sets the static Application.isEditor, so
        /// resetting it here keeps an editor-mode test from passing that flag on to the next one.
        /// </summary>
        public void Dispose()
        {
            Application.isEditor = false;
        }

        /// <summary>Starts the game and plays a level through its intro to the game screen.</summary>
        private static string Play(string level = "Stunt", string data = null, bool editor = false, bool gifs = false, bool mobile = false)
        {
            data = Start(data, editor, mobile);
            Enter(level, gifs);
            return data;
        }

        /// <summary>
        /// Game.Start returns the data folder path that file checks and later runs use; passing an
        /// earlier path back lets a second run see what the first one saved.
        /// </summary>
        private static string Start(string data = null, bool editor = false, bool mobile = false)
        {
            Application.isEditor = editor;
            data = Game.Start(data, mobile);
            Assert.True(Game.RunUntil(() => GameMenu.Instance.CurrentScreen is MainScreen));
            return data;
        }

        /// <summary>
        /// Works from either the main menu or the levels list, because PlayButton is clicked first
        /// only when LevelsScreen is not already showing. Gifs is set before the level loads. The
        /// intro callback runs while LevelIntroScreen is up, before the 2.1 s wait and the
        /// ForwardButton click that leave it; the run counts as started once the state is Level and
        /// GameScreen shows, within 60 frames.
        /// </summary>
        private static void Enter(string level = "Stunt", bool gifs = false, Action intro = null)
        {
            Settings.Values.Gifs = gifs;
            if (!(GameMenu.Instance.CurrentScreen is LevelsScreen))
            {
                Game.Do("click PlayButton", "frames 30");
            }
            // The Stunt level takes one RightButton click before PlayButton; any other name plays
            // whichever level is selected without moving.
            if (level == "Stunt")
            {
                Game.Do("click RightButton", "frames 30");
            }
            Game.Do("click PlayButton");
            Assert.True(Game.RunUntil(() => LevelMenu.Instance && LevelMenu.Instance.CurrentScreen is LevelIntroScreen && PlayerCar.Instance));
            if (intro != null)
            {
                intro();
            }
            Game.Do("seconds 2.1", "click ForwardButton");
            Assert.True(Game.RunUntil(() => StateManager.Instance.State == State.Level && GameMenu.Instance.CurrentScreen is GameScreen, 60));
        }

        /// <summary>
        /// Waits up to the given number of frames for the game menu to show T; on failure the
        /// message names the expected type and the screen actually shown.
        /// </summary>
        private static T Screen<T>(int frames = 600) where T : cydarel.Interface.MenuScreen
        {
            Assert.True(Game.RunUntil(() => GameMenu.Instance.CurrentScreen is T, frames), typeof(T).Name + "? " + GameMenu.Instance.CurrentScreen);
            return (T)GameMenu.Instance.CurrentScreen;
        }

        /// <summary>
        /// The path is relative to the loaded level and slash-separated, such as
        /// "Finish/PlayerMarker"; Transform.Find gives null when nothing matches.
        /// </summary>
        private static Transform Find(string name)
        {
            return LevelParent.Instance.LoadedLevel.transform.Find(name);
        }

        /// <summary>
        /// Puts the car 0.2 units above the named object, so the next frames run whatever that
        /// object does when the car reaches it, such as a game over, the outro or the goal.
        /// </summary>
        private static void DriveInto(string name)
        {
            PlayerCar.Instance.transform.position = Find(name).position + Vector3.up * 0.2f;
        }

        /// <summary>The lines said in speech bubbles, in the order they first appear.</summary>
        private sealed class Ears : IDisposable
        {
            public readonly List<string> Lines = new List<string>();

            /// <summary>
            /// Collecting runs once per engine frame; the tests hold an instance in a using
            /// declaration so it stops listening when the test ends.
            /// </summary>
            public Ears() => EngineLoop.OnFrame += Hear;

            public void Dispose() => EngineLoop.OnFrame -= Hear;

            private void Hear()
            {
                foreach (DialogEffect d in UnityEngine.Object.FindObjectsOfType<DialogEffect>())
                {
                    // A bubble may wrap its line over several rows, so newlines become spaces
                    // before comparing; empty text and lines already heard are skipped, so a
                    // repeated line keeps its first position.
                    string line = d.GetComponentInChildren<Text>().text.Replace("\n", " ").Trim();
                    if (line.Length > 0 && !Lines.Contains(line))
                    {
                        Lines.Add(line);
                    }
                }
            }
        }

        [Fact]
        public void GameOverAreaEndsTheRunWithTheCameraOnTheWreckAndForwardWaitsForTheClipThenPressesOn()
        {
            Play(gifs: true);
            DriveInto("Ramp edge");
            GameOverScreen over = Screen<GameOverScreen>(30);
            Game.Do("axis forward 1", "frames 2");
            Assert.Equal("Off the edge", over.ReasonText.text);
            Assert.Equal(CameraPosition.CameraPositionGroup.CarDead, CrossingCamera.Instance.Position.Group);
            Assert.Same(PlayerCar.Instance.transform, CrossingCamera.Instance.Position.Focus);
            Assert.False(over.ScoreButton.interactable);
            // A second game over in the same run is refused with null, so the first reason stands.
            Assert.Null(GameMenu.Instance.GameOver("Wasted"));
            Assert.True(Game.RunUntil(() => !PhotoAlbum.Instance.Recording, 400));
            Screen<LeaderboardScreen>(3);
            // The game-over reason is also the run's last score event.
            Assert.Equal("Off the edge", LevelScore.Instance.Events.Last().Text);
            Game.Do("seconds 1");
            // One more second with Forward still held must not leave the leaderboard.
            Screen<LeaderboardScreen>(1);
            Game.Do("axis forward 0", "frames 2", "axis forward 1", "frames 2", "axis forward 0", "seconds 1");
            Screen<ShareScreen>(1);
        }

        [Fact]
        public void LeaderboardSubmitsTheRunAndShowsThePlayerAmongOthers()
        {
            string data = Play();
            string first = ServiceManager.Instance.MainService.DisplayName;
            // A temporary event counts toward the submitted score: 300 here. In the second run the
            // score is 120, and the 25 coins show separately as +25 and are not added to it.
            LevelScore.Instance.AddTemp(new ScoreEvent(Vector3.zero, 300, "Backflip"));
            GameMenu.Instance.GameOver("Wasted");
            Game.Do("frames 30", "click ScoreButton");
            LeaderboardScreen board = Screen<LeaderboardScreen>(30);
            Assert.True(Game.RunUntil(() => board.TopText.text.Contains(first)));

            PlayerPrefs.DeleteAll();
            Play(data: data);
            string second = ServiceManager.Instance.MainService.DisplayName;
            LevelScore.Instance.AddTemp(new ScoreEvent(Vector3.zero, 120, "Jump"));
            LevelScore.Instance.AddCoin(25);
            DriveInto("Ramp edge");
            Screen<GameOverScreen>(30);
            Game.Do("frames 30", "click ScoreButton");
            board = Screen<LeaderboardScreen>(30);
            Assert.Equal("Stunt Zero high scores", board.TitleText.text);
            Assert.Equal("120", board.ScoreText.text);
            Assert.Equal("+25", board.CoinsText.text);
            Assert.True(Game.RunUntil(() => board.PositionText.text == "#2"));
            // The top list marks the player's own line with "> " and puts each entry on its own
            // line.
            Assert.Equal("1. " + first + " 300\n> 2. " + second + " 120", board.TopText.text);
            Assert.Contains("> 2. " + second + " 120", board.AroundText.text);
            // The run's coins reach the store balance only after a delay, hence the wait for 525.
            Assert.True(Game.RunUntil(() => ServiceManager.Instance.StoreService.GetCurrency() == 525));
            Game.Do("click ShareButton");
            Screen<ShareScreen>(30);
        }

        [Theory]
        [InlineData("LeaderboardScreen", "RetryButton")]
        [InlineData("LeaderboardScreen", "MenuButton")]
        [InlineData("ShareScreen", "RetryButton")]
        [InlineData("ShareScreen", "MenuButton")]
        public void RetryReloadsTheLevelAndMenuReturnsToTheMainMenu(string screen, string button)
        {
            Play();
            GameMenu.Instance.GameOver("Wasted");
            Game.Do("frames 20");
            // Without GIFs nothing is recorded, so ScoreButton unlocks within 20 frames; for the
            // same reason the share screen has no photos and hides the flip button.
            Assert.True(((GameOverScreen)GameMenu.Instance.CurrentScreen).ScoreButton.interactable, "without GIFs nothing is recorded");
            Game.Do("click ScoreButton", "frames 30");
            if (screen == "ShareScreen")
            {
                Game.Do("click ShareButton", "frames 30");
                ShareScreen share = (ShareScreen)GameMenu.Instance.CurrentScreen;
                Assert.Equal(0, share.PhotoParent.childCount);
                Assert.False(share.PhotoLeftButton.gameObject.activeSelf);
            }
            Assert.Equal(screen, GameMenu.Instance.CurrentScreen.name);
            Game.Do("click " + button);
            if (button == "RetryButton")
            {
                Screen<IntroWaitScreen>();
                Assert.IsType<LevelIntroScreen>(LevelMenu.Instance.CurrentScreen);
            }
            else
            {
                Screen<MainScreen>();
                Assert.IsType<Interface.Social.SocialMainScreen>(Interface.Social.SocialMenu.Instance.CurrentScreen);
            }
        }

        [Fact]
        public void ShareShowsTheRunsClipsFlipsThemAndSavesTheTopOneAsGif()
        {
            string data = Play(editor: true, gifs: true);
            Game.Do("seconds 1", "key G 1", "frames 1", "key G 0", "seconds 1", "key G 1", "frames 1", "key G 0", "seconds 1");
            GameMenu.Instance.GameOver("Wasted");
            Assert.Equal(3, LevelScore.Instance.Events.Count(e => !string.IsNullOrEmpty(e.RawAnimation)));
            Game.Do("seconds 6", "click ScoreButton", "frames 30", "click ShareButton");
            ShareScreen share = Screen<ShareScreen>(30);
            Game.Do("seconds 1");
            ScorePhoto[] photos = share.PhotoParent.GetComponentsInChildren<ScorePhoto>();
            // The order of the photos under PhotoParent is not fixed, so their texts are sorted
            // before comparing.
            Assert.Equal(new[] { "Hurr Durr Durr", "Hurr Durr Durr", "Wasted" }, photos.Select(p => p.Text.text).OrderBy(t => t));
            Assert.DoesNotContain("Not Recording?", Game.Log);
            Assert.True(share.PhotoLeftButton.gameObject.activeSelf && share.PhotoRightButton.gameObject.activeSelf);

            // The last child is the top photo; a left flip moves it to the front of the children
            // and a right flip moves it back to the end.
            Transform top = share.PhotoParent.GetChild(2);
            Game.Do("click PhotoLeftButton", "frames 15");
            Assert.Same(top, share.PhotoParent.GetChild(0));
            Game.Do("click PhotoRightButton", "frames 15");
            Assert.Same(top, share.PhotoParent.GetChild(2));

            Game.Do("click SaveButton");
            ScorePhoto saving = top.GetComponent<ScorePhoto>();
            Assert.True(Game.RunUntil(() => saving.Saved, 600));
            // Saving writes exactly one .gif into the data folder, and its first six bytes must be
            // the GIF89a signature of the GIF format.
            string gif = Directory.GetFiles(data, "*.gif").Single();
            Assert.Equal("GIF89a", System.Text.Encoding.ASCII.GetString(File.ReadAllBytes(gif), 0, 6));
        }

        [Fact]
        public void IntroAndOutroSequencesPlayTheirEventsAndTheOutroEndsTheRun()
        {
            using Ears ears = new Ears();
            Start();
            Enter(intro: () =>
            {
                // During the intro the camera shows the goal and the coach looks at the car;
                // either of two greetings is accepted.
                Game.Do("seconds 3.5");
                Assert.Equal("Goal", CrossingCamera.Instance.Position.Name);
                Assert.Same(PlayerCar.Instance.transform, Find("IntroSequence/Coach").GetComponent<Pedestrian>().LookAtOverride);
                Assert.Contains("Welcome to Stunt Zero!", ears.Lines);
                Assert.Contains(ears.Lines, l => l == "Buckle up!" || l == "Where to, boss?");
            });
            Game.Do("frames 2");
            Assert.Equal(CameraPosition.CameraPositionGroup.CarIngame, CrossingCamera.Instance.Position.Group);
            Assert.Contains("Here we go!", ears.Lines);
            Assert.Same(PlayerCar.Instance, PlayerPedestrian.Instance.CurrentCar);

            // Reaching the finish in the Level state starts the outro: the car stops taking input,
            // the driver gets out at the finish marker and the camera goes to Slomo, after which
            // Forward ends the run as cleared.
            DriveInto("Finish");
            Screen<OutroWaitScreen>(10);
            Assert.IsType<LevelOutroScreen>(LevelMenu.Instance.CurrentScreen);
            Assert.False(PlayerCar.Instance.Controllable);
            Game.Do("seconds 2.5");
            Assert.Contains("Clean run!", ears.Lines);
            Assert.Null(PlayerPedestrian.Instance.CurrentCar);
            Assert.Equal(Find("Finish/PlayerMarker").position, PlayerPedestrian.Instance.transform.position);
            Assert.Equal("Slomo", CrossingCamera.Instance.Position.Name);
            Game.Do("axis forward 1", "frames 2", "axis forward 0");
            Assert.Equal("Stunt park cleared", Screen<GameOverScreen>(2).Reason);
        }

        [Fact]
        public void GoalDialogSpeaksItsLinesInOrderAndTheGoalsMessageEndsTheRun()
        {
            // Ears starts after Play, so only lines heard from then on count; the Where filter
            // drops any other lines and keeps the two goal lines in the order they were first
            // heard.
            Play();
            using Ears ears = new Ears();
            DriveInto("Trophy (Payload)");
            Assert.Equal("Trophy collected", Screen<GameOverScreen>(30).Reason);
            Game.Do("seconds 3");
            Assert.Equal(new[] { "We have a winner!", "Too easy." }, ears.Lines.Where(l => l == "We have a winner!" || l == "Too easy.").ToArray());
        }

        [Fact]
        public void OutroIgnoresTheCarOutsideTheLevelStateAndAWreck()
        {
            Play();
            PlayerCar.Instance.AddDamage(PlayerCar.Instance.ExplodeDamageLimit + 1f);
            DriveInto("Finish");
            Game.Do("frames 10");
            Assert.IsType<GameOverScreen>(GameMenu.Instance.CurrentScreen);
            Assert.IsNotType<LevelOutroScreen>(LevelMenu.Instance.CurrentScreen);
        }

        [Fact]
        public void ScriptedSequenceToolsFindPeopleByNameAndSkipUnknownOnes()
        {
            Play();
            ScriptedSequenceTools tools = Find("IntroSequence").GetComponent<ScriptedSequenceTools>();
            Pedestrian coach = Find("IntroSequence/Coach").GetComponent<Pedestrian>();
            Pedestrian fan = Find("IntroSequence/Fan").GetComponent<Pedestrian>();
            tools.PedestrianLookAt(" COACH ;nobody;fan;camera");
            Assert.Same(CrossingCamera.Instance.transform, fan.LookAtOverride);
            tools.PedestrianLookAt("coach;Fan");
            Assert.Same(fan.Head, coach.LookAtOverride);
            // "nobody;Coach" leaves Coach speaking, while "Coach;nobody;Fan" silences Coach but
            // not Fan.
            tools.PedestrianTurnOffSpeaking(new AnimationEvent { stringParameter = "nobody;Coach" });
            Assert.True(coach.Speaks);
            tools.PedestrianTurnOffSpeaking(new AnimationEvent { stringParameter = "Coach;nobody;Fan" });
            Assert.False(coach.Speaks);
            Assert.True(fan.Speaks);
            // A single name is the wrong number of parts for PedestrianSpeak, which logs a length
            // error.
            tools.PedestrianSpeak(new AnimationEvent { stringParameter = "Coach" });
            Assert.Contains("Animation param length is wrong", Game.Log);
        }

        [Fact]
        public void LevelTimerCountsDownOnlyOnTheGameScreenAndEndsTheRunOutOfTime()
        {
            // After 2 s the clock reads between 57 and 58.5 and the label shows it in whole
            // seconds, "58".
            Play();
            Game.Do("seconds 2");
            Assert.InRange(LevelTimer.Instance.CurrentTime, 57f, 58.5f);
            Assert.Equal("58", ((GameScreen)GameMenu.Instance.CurrentScreen).TimerText.text);
            // On the game screen RestartButton opens PauseScreen, where the time stands still;
            // after resuming, setting 0.5 s left runs out within 60 frames.
            Game.Do("click RestartButton");
            Screen<PauseScreen>(5);
            float paused = LevelTimer.Instance.CurrentTime;
            Game.Do("seconds 2");
            Assert.Equal(paused, LevelTimer.Instance.CurrentTime);
            Game.Do("click ResumeButton");
            Screen<GameScreen>(5);
            LevelTimer.Instance.SetTime(0.5f);
            Assert.Equal("Out of time", Screen<GameOverScreen>(60).Reason);
        }

        [Fact]
        public void MusicPlaysTheStartingSongThenThePlaylistAndOnePlayerSurvivesLevelLoads()
        {
            // The starting song plays first and Song 1 follows within 1900 frames.
            Start();
            MusicPlayer music = UnityEngine.Object.FindObjectOfType<MusicPlayer>();
            AudioSource source = music.GetComponent<AudioSource>();
            Game.Do("frames 2");
            Assert.Equal("Start", source.clip.name);
            Assert.True(Game.RunUntil(() => source.clip.name != "Start", 1900));
            Assert.Equal("Song 1", source.clip.name);
            // Each replacement clip is 4410 samples at 44100 Hz, 0.1 s long. Starting on A, the
            // order wraps: B, C, A, B, C, A, B. With shuffle on and only two songs left, no song
            // plays twice in a row over 12 changes.
            music.Playlist = new[] { "A", "B", "C" }.Select(n => AudioClip.Create(n, 4410, 1, 44100, false)).ToList();
            source.clip = music.Playlist[0];
            List<string> played = Listen(source, 7);
            Assert.Equal(new[] { "B", "C", "A", "B", "C", "A", "B" }, played);

            music.Shuffle = true;
            music.Playlist.RemoveAt(2);
            played = Listen(source, 12);
            Assert.All(played.Zip(played.Skip(1)), p => Assert.NotEqual(p.First, p.Second));

            // The player survives entering a level as the single MusicPlayer and keeps playing; an
            // empty playlist then stops it, and no DivideByZeroException may be logged.
            Enter();
            Assert.Same(music, UnityEngine.Object.FindObjectsOfType<MusicPlayer>().Single());
            Assert.Same(music, MusicPlayer.Instance);
            Assert.True(source.isPlaying);

            music.Playlist.Clear();
            Game.Do("frames 20");
            Assert.False(source.isPlaying);
            Assert.DoesNotContain(Game.Log, l => l.StartsWith("DivideByZeroException"));
        }

        private static List<string> Listen(AudioSource source, int songs)
        {
            List<string> played = new List<string>();
            AudioClip last = source.clip;
            Game.RunUntil(() =>
            {
                if (source.clip != last)
                {
                    last = source.clip;
                    played.Add(last.name);
                }
                return played.Count == songs;
            }, songs * 20);
            return played;
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void InTheEditorInputChangesAreWrittenAsAReplayWhenTheLevelUnloads(bool editor)
        {
            // A ReplayRecorder exists only in editor mode. No file is written while the level
            // runs; once it unloads through Menu to MainScreen, an editor run leaves one
            // Stunt_*.replay file of JSON input snapshots.
            string data = Play(editor: editor);
            Assert.Equal(editor, UnityEngine.Object.FindObjectOfType<ReplayRecorder>() != null);
            Game.Do("key W 1", "frames 10", "key A 1", "frames 10", "key A 0", "key W 0", "frames 10");
            Assert.Empty(Directory.GetFiles(data, "Stunt_*.replay"));
            GameMenu.Instance.GameOver("Wasted");
            Game.Do("frames 30", "click ScoreButton", "frames 30", "click MenuButton");
            Screen<MainScreen>();
            string[] files = Directory.GetFiles(data, "Stunt_*.replay");
            Assert.Equal(editor ? 1 : 0, files.Length);
            if (editor)
            {
                List<InputSnapshot> shots = Newtonsoft.Json.JsonConvert.DeserializeObject<List<InputSnapshot>>(File.ReadAllText(files[0]));
                Assert.Contains(shots, s => s.Up && !s.Left);
                Assert.Contains(shots, s => s.Up && s.Left);
                // The snapshots must include up alone and up with left, and no two neighbours may
                // be equal, so only changes of input are kept.
                Assert.All(shots.Zip(shots.Skip(1)), p => Assert.False(p.First.Equals(p.Second)));
            }
        }

        [Fact]
        public void SmallComponentsDoTheirPartWhereTheHostPlacesThem()
        {
            Start();
            Game.Do("click PlayButton", "frames 30");
            // On the levels list the centred card is scaled 1.5 and sorts above the others, while
            // its neighbour is 1.21875. Moving the carousel 150 units left centres the second
            // card, which takes the 1.5 scale while the first loses its sorting override.
            Transform[] cards = GameObject.Find("LevelCarousel").GetComponentsInChildren<Image>().Select(i => i.transform).ToArray();
            Assert.Equal(1.5f, cards[0].localScale.x, 3);
            Assert.Equal(1.21875f, cards[1].localScale.x, 3);
            Assert.True(cards[0].GetComponent<Canvas>().overrideSorting);
            cards[0].parent.localPosition = new Vector3(-150f, 0f, 0f);
            Game.Do("frames 1");
            Assert.Equal(1.5f, cards[1].localScale.x, 3);
            Assert.False(cards[0].GetComponent<Canvas>().overrideSorting);

            Enter();
            // On the game screen the frame-time label reads "60.0" and the frame rate is capped at
            // 30; there is no touch hint outside mobile.
            Assert.Equal("60.0", GameObject.Find("FrameTime").GetComponent<Text>().text);
            Assert.Equal(30, Application.targetFrameRate);
            Assert.Null(GameObject.Find("TouchHint"));

            cydarel.Interface.Menu modal = GameObject.Find("ModalMenu").GetComponent<cydarel.Interface.Menu>();
            // Title and spinner changes show on the next frame; leaving the loading screen and
            // opening it again resets them to "Loading..." with the spinner on.
            Interface.Modal.LoadingScreen loading = (Interface.Modal.LoadingScreen)modal.ChangeScreen<Interface.Modal.LoadingScreen>();
            loading.Title = "Saving photo";
            loading.Spinner = false;
            Game.Do("frames 1");
            Assert.Equal("Saving photo", loading.TitleText.text);
            Assert.False(loading.SpinnerImage.enabled);
            modal.ChangeScreen<EmptyScreen>();
            modal.ChangeScreen<Interface.Modal.LoadingScreen>();
            Game.Do("frames 1");
            Assert.Equal("Loading...", loading.TitleText.text);
            Assert.True(loading.SpinnerImage.enabled);

            PhotoCamera photo = Find("PhotoCamera").GetComponent<PhotoCamera>();
            Assert.False(photo.GetComponent<Camera>().enabled);
            // The photo camera stays disabled until it shoots. LookAt refuses a point 5 units
            // ahead and accepts the far jump, turning to within 1 degree of it in 5 frames.
            Assert.False(photo.LookAt(new ScoreEvent(photo.transform.position + Vector3.forward * 5f, 0, "too near")));
            ScoreEvent jump = new ScoreEvent(new Vector3(0f, 1f, 60f), 0, "Jump");
            Assert.True(photo.LookAt(jump));
            Game.Do("frames 5");
            Assert.True(Vector3.Angle(photo.transform.forward, jump.Position - photo.transform.position) < 1f);
            int logged = Game.Log.Count;
            photo.StartCoroutine(photo.CaptureScreenshot(jump));
            Game.Do("frames 1");
            // A capture finishes within one frame, logging pre-render, post-render, then the
            // screenshot; only the text after each log line's first space is compared.
            Assert.Equal(new[] { "PhotoCamera+PreRender", "PhotoCamera+PostRender", "Screenshot" }, Game.Log.Skip(logged).Where(l => l.Contains("PhotoCamera+") || l == "Screenshot").Select(l => l.Substring(l.IndexOf(' ') + 1)).ToArray());

            // Starting again as mobile shows the touch hint with its steering instructions.
            Play(mobile: true);
            Assert.Equal("Hold the pedals, tilt to steer", GameObject.Find("TouchHint").GetComponent<Text>().text);
        }
    }
}
