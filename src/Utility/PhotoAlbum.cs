/*
 * Keeps a pool of GIF recorders capturing the UI camera, so recent gameplay can be saved as a
 * short clip when something is worth keeping. While the state is Level, Update keeps one recorder
 * capturing. SaveRecording stops that recorder after a delay, writes its frames under the
 * persistent data path and records the file path on the score event. Each recorder reports
 * finished files to OnRawSaved, which collects them in Gifs. Entering Level from LevelIntro clears
 * old clips and starts fresh, and the Gifs setting gates both recording and saving.
 */
using System;
using Crossing.Cameras;
using Crossing.Levels;
using Crossing.Levels.Traffic;
using Crossing.Utility.Pools;
using FullInspector;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Crossing.Utility
{
    /// <summary>
    /// Camera manager that finds the best location for photos to be taken.
    /// </summary>
    public class PhotoAlbum : BaseBehavior
    {
        public static PhotoAlbum Instance;

        [Header("Gif")]
        public bool Recording;
        public bool Saving;
        public List<string> Gifs = new List<string>();
        public int RecorderPoolSize = 2;
        public float MaxTime = 3.0f;
        public int FPS = 15;
        public int Size = 512;
        public int Quality = 60;
        private SA.GIF.Recorder[] recorderPool;
        /// <summary>
        /// Numbers the saved clips, so two saves within one clock tick get different files.
        /// </summary>
        private int saves;

        protected override void Awake()
        {
            base.Awake();
            Instance = this;

            int height = Size;
            // Height is Size and width follows the UI camera's aspect: Size 512 with a 16:9 aspect
            // gives 512 * 1.778 = 910.2, rounded to 910. This needs CrossingCamera.Instance to be
            // set before this Awake runs.
            int width = Mathf.RoundToInt(Size * CrossingCamera.Instance.UICamera.aspect);

            recorderPool = new SA.GIF.Recorder[RecorderPoolSize];
            for (int i = 0; i < RecorderPoolSize; ++i)
            {
                var recorder = new SA.GIF.Recorder(CrossingCamera.Instance.UICamera);
                recorder.Setup(false, width, height, FPS, MaxTime, 0, Quality);
                // Every recorder reports to the same handler, so Gifs gathers paths from whichever
                // slot saved.
                recorder.OnRawSaved += OnRawSaved;
                recorderPool[i] = recorder;
            }
        }

        private void Start()
        {
            // Subscribing in Start rather than Awake relies on StateManager.Instance having been
            // set by StateManager's own Awake.
            StateManager.Instance.OnChange.AddListener(OnStateChanged);
        }

        private void Update()
        {
            Recording = false;
            Saving = false;
            foreach (var recorder in recorderPool)
            {
                if (recorder.State == SA.GIF.Recorder.RecorderState.Capturing)
                {
                    Recording = true;
                }
                if (recorder.State == SA.GIF.Recorder.RecorderState.Saving)
                {
                    Saving = true;
                }
            }

            // Restarts capture whenever none is running during Level, so after a save stops one
            // recorder, the next frame starts another free one. Record itself does nothing when
            // GIFs are turned off.
            if (!Recording && StateManager.Instance.State == State.Level)
            {
                Record();
            }

            // Editor-only test: pressing G adds a placeholder score event and saves the current
            // clip into it.
            if (Input.GetKeyDown(KeyCode.G) && Application.isEditor && Recording)
            {
                var scoreEvent = new ScoreEvent(Vector3.zero, 0, "Hurr Durr Durr", 0, string.Empty);
                LevelScore.Instance.AddTemp(scoreEvent, false);
                SaveRecording(scoreEvent);
            }
        }

        /// <summary>
        /// Clears all photos in this album. Also stops any and all recorders.
        /// </summary>
        public void Clear()
        {
            Gifs.Clear();
            foreach (var recorder in recorderPool)
            {
                recorder.Stop();
                recorder.FlushMemory();
            }
        }

        /// <summary>
        /// Starts a gif recording if a recorder is available. The recorder stops after
        /// MaxTime seconds.
        /// </summary>
        public void Record()
        {
            if (Recording || !Settings.Values.Gifs)
            {
                return;
            }

            // Takes the last idle recorder in the pool, or one whose clip is already saved; if
            // none is free, nothing is recorded.
            SA.GIF.Recorder availableRecorder = null;
            foreach (var recorder in recorderPool)
            {
                if (recorder.State == SA.GIF.Recorder.RecorderState.Idle || recorder.State == SA.GIF.Recorder.RecorderState.SavedRaw)
                {
                    availableRecorder = recorder;
                }
            }
            if (availableRecorder == null)
            {
                return;
            }
            // Flushing a recorder that has already saved discards its old frames before it
            // captures again.
            if (availableRecorder.State == SA.GIF.Recorder.RecorderState.SavedRaw)
            {
                availableRecorder.FlushMemory();
            }
            availableRecorder.Record();
        }

        public void StopRecording()
        {
            foreach (var recorder in recorderPool)
            {
                recorder.Stop();
            }
        }

        /// <summary>
        /// The delay is counted in real seconds, so a slowed time scale does not stretch it.
        /// </summary>
        public void SaveRecording(ScoreEvent scoreEvent, float delay = 0.0f)
        {
            StartCoroutine(SaveRecordingDelayed(scoreEvent, delay));
        }

        private IEnumerator SaveRecordingDelayed(ScoreEvent scoreEvent, float delay)
        {
            if (!Settings.Values.Gifs)
            {
                yield break;
            }
            // Tick counts and the save number keep each file name distinct. The event gets its
            // path before the delay, so it points at the file even though saving happens later.
            string path = "gifs/" + DateTime.Now.Ticks + "-" + ++saves;
            scoreEvent.RawAnimation = Application.persistentDataPath + "/" + path;
            yield return new WaitForSecondsRealtime(delay);
            
            SA.GIF.Recorder recorder = null;
            foreach (var r in recorderPool)
            {
                if (r.State == SA.GIF.Recorder.RecorderState.Capturing)
                {
                    recorder = r;
                    break;
                }
            }
            if (recorder == null)
            {
                Debug.Log("Not Recording?");
                yield break;
            }
            recorder.Stop();
            // Stopping first freezes the clip at the moment the delay ends. With two recorders in
            // the pool, one can write its file while Update starts the other capturing.
            recorder.SaveRaw(path);
        }

        private IEnumerator DoCapture(ScoreEvent scoreEvent, float duration)
        {
            // Scans the whole pool, flushing every recorder that has already saved a file, and
            // keeps the last free one it passes.
            SA.GIF.Recorder recorder = null;
            foreach (var r in recorderPool)
            {
                if (r.State == SA.GIF.Recorder.RecorderState.SavedRaw && !string.IsNullOrEmpty(r.SavedFilePath))
                {
                    r.FlushMemory();
                    recorder = r;
                }
                else if (r.State == SA.GIF.Recorder.RecorderState.Idle)
                {
                    recorder = r;
                }
            }
            if (recorder == null)
            {
                yield break;
            }

            recorder.Record();
            // Captures for the shorter of duration and MaxTime in real seconds: duration 5 with
            // MaxTime 3 records for 3 seconds. The file path is only assigned after capture ends.
            yield return new WaitForSecondsRealtime(Mathf.Min(duration, MaxTime));
            recorder.Stop();
            
            string path = "gifs/" + DateTime.Now.Ticks + "-" + ++saves;
            scoreEvent.RawAnimation = Application.persistentDataPath + "/" + path;
            recorder.SaveRaw(path);
        }

        private void OnStateChanged(State from, State to)
        {
            // Only the LevelIntro to Level transition resets the album; other state changes leave
            // clips and recorders alone.
            if (from == State.LevelIntro && to == State.Level)
            {
                Clear();
                Record();
            }
        }

        private void OnRawSaved(string rawFilePath)
        {
            Gifs.Add(rawFilePath);
        }

        public void DumpScreenshots()
        {
        }

        private void OnDestroy()
        {
            StateManager.Instance.OnChange.RemoveListener(OnStateChanged);
        }
    }
}
