/*
 * Shows one recorded score moment as a looping animated photo with a caption, and can export it as
 * a GIF. Initialize wires the buttons to the SafeEvents and reads fps, width and height from
 * info.txt. It then loads each numbered .raw frame file into a texture and a sprite and starts
 * Animate, which cycles through the sprites repeatedly. Update shows the action buttons only on
 * the parent's last child, and Save only on web or desktop. SaveToGIF copies the frame pixels to a
 * background worker, whose callbacks report progress and completion. OnDestroy frees the frames
 * and deletes the frame folder.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using SA.Analytics.Google;
using Crossing.Interface.Modal;
using Crossing.Levels;
using cydarel.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace Crossing.Interface
{
    public class ScorePhoto : MonoBehaviour
    {
        public Image Photo;
        public Text Text;

        public ScoreEvent ScoreEvent;

        /// <summary>
        /// Each event is raised by its matching button, with this instance as the argument.
        /// </summary>
        public SafeEvent<ScorePhoto> OnClick = new SafeEvent<ScorePhoto>();
        public SafeEvent<ScorePhoto> OnTwitterClick = new SafeEvent<ScorePhoto>();
        public SafeEvent<ScorePhoto> OnFacebookClick = new SafeEvent<ScorePhoto>();
        public SafeEvent<ScorePhoto> OnShareClick = new SafeEvent<ScorePhoto>();

        public Button Button;

        public Button TwitterButton;
        public Button FacebookButton;
        public Button ShareButton;
        public Button SaveButton;

        public Text SaveButtonText;
        /// <summary>
        /// Label format used while saving; its {0} slot receives savingPercent times 100.
        /// </summary>
        public string SavingTitle;

        /// <summary>
        /// Read from info.txt in Initialize and used for the texture size, the aspect ratio and the
        /// frame delay.
        /// </summary>
        private int fps;
        private int width;
        private int height;
        private float savingPercent;

        /// <summary>
        /// Status flags. Saving gates the label update in Update, and Saved hides the save button.
        /// </summary>
        [Header("Debug")] public bool Loading;
        public bool Saved;
        public bool Saving;

        private LoadingScreen loading;

        /// <summary>
        /// One texture and one sprite per frame file, at matching indexes. This component owns them
        /// and destroys them in OnDestroy.
        /// </summary>
        private List<Texture2D> textures = new List<Texture2D>();
        private List<Sprite> sprites = new List<Sprite>();

        /// <summary>
        /// A coroutine, so it must be started with StartCoroutine. It yields once per loaded frame,
        /// which spreads the disk reads across several frames.
        /// </summary>
        public IEnumerator Initialize(ScoreEvent scoreEvent)
        {
            if (Text)
            {
                Text.text = scoreEvent.Text;
            }

            if (Button)
            {
                Button.onClick.AddListener(() =>
                {
                    OnClick.Invoke(this);
                });
            }

            if (TwitterButton)
            {
                TwitterButton.onClick.AddListener(() =>
                {
                    OnTwitterClick.Invoke(this);
                });
            }

            if (FacebookButton)
            {
                FacebookButton.onClick.AddListener(() =>
                {
                    OnFacebookClick.Invoke(this);
                });
            }

            if (ShareButton)
            {
                ShareButton.onClick.AddListener(() =>
                {
                });
            }

            if (SaveButton)
            {
                SaveButton.onClick.AddListener(() =>
                {
                    // The button is disabled at once so repeated clicks cannot start a second
                    // export, and Saving switches the label to progress text.
                    this.SaveButton.interactable = false;
                    this.Saving = true;
                    this.StartCoroutine(SaveToGIF());
                });
            }

            // Stored before the frame check so that OnDestroy can reach RawAnimation even when no
            // frames load.
            this.ScoreEvent = scoreEvent;

            // Without a Photo image or a frame folder, only the caption and the buttons are set
            // up, and no animation starts.
            if (Photo && !string.IsNullOrEmpty(scoreEvent.RawAnimation))
            {
                Loading = true;

                // info.txt holds three semicolon-separated integers in the order fps;width;height,
                // for example 30;320;180.
                string infoFilePath = scoreEvent.RawAnimation + "/info.txt";
                try
                {
                    string text = File.ReadAllText(infoFilePath);
                    string[] info = text.Split(';');
                    this.fps = int.Parse(info[0]);
                    this.width = int.Parse(info[1]);
                    this.height = int.Parse(info[2]);
                }
                catch (Exception)
                {
                    // Any read or parse failure, including too few fields, destroys the whole
                    // photo object. OnDestroy then runs and tries to delete the frame folder too.
                    Destroy(this.gameObject);
                    Loading = false;
                    yield break;
                }

                AspectRatioFitter photoImageFitter = Photo.GetComponent<AspectRatioFitter>();
                if (photoImageFitter)
                {
                    // For 320 by 180 this gives about 1.78; the float cast stops integer division
                    // from truncating it to 1.
                    photoImageFitter.aspectRatio = (float) width / height;
                }

                List<string> files = new List<string>(Directory.GetFiles(scoreEvent.RawAnimation, "*.raw"));
                // Files are ordered by their numeric names, so 2.raw comes before 10.raw, the
                // reverse of plain string order; names that are not integers sort last.
                files.Sort((a, b) =>
                    {
                        string na = Path.GetFileNameWithoutExtension(a);
                        string nb = Path.GetFileNameWithoutExtension(b);

                        int ia;
                        if (!int.TryParse(na, out ia))
                        {
                            ia = int.MaxValue;
                        }

                        int ib;
                        if (!int.TryParse(nb, out ib))
                        {
                            ib = int.MaxValue;
                        }

                        return ia.CompareTo(ib);
                    }
                );

                textures.Clear();
                sprites.Clear();
                for (int i = 0; i < files.Count; i++)
                {
                    // RGB24 at the info.txt size expects width*height*3 bytes per file, for
                    // example 320*180*3 = 172800.
                    Texture2D texture = new Texture2D(this.width, this.height, TextureFormat.RGB24, false);
                    // HideAndDontSave keeps these textures out of scene saving and asset
                    // unloading, so OnDestroy has to destroy them explicitly.
                    texture.hideFlags = HideFlags.HideAndDontSave;
                    texture.wrapMode = TextureWrapMode.Clamp;
                    texture.filterMode = FilterMode.Bilinear;
                    texture.anisoLevel = 0;
                    byte[] rawData = File.ReadAllBytes(files[i]);
                    texture.LoadRawTextureData(rawData);
                    texture.Apply();

                    textures.Add(texture);

                    // The sprite covers the whole texture, with its pivot at the centre.
                    Sprite sprite = Sprite.Create(texture, new Rect(0, 0, this.width, this.height), Vector2.one * 0.5f);

                    sprites.Add(sprite);

                    yield return new WaitForEndOfFrame();
                }

                // The image is made fully visible only once every frame has loaded.
                Photo.color = Color.white;
                this.Loading = false;

                this.StartCoroutine(Animate());
            }
        }

        private void Update()
        {
            // Only the photo that is its parent's last child shows any action buttons.
            bool last = transform.GetSiblingIndex() == transform.parent.childCount - 1;
            bool mobile = Application.isMobilePlatform;

            // WebGL counts as a save platform; together with the desktop players and editors
            // below, it decides whether Save is offered.
            bool savePlatform = Application.platform == RuntimePlatform.WebGLPlayer;

            // Editor and standalone.
            bool explorerPlatform = Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.LinuxPlayer;

            if (this.TwitterButton)
            {
                this.TwitterButton.gameObject.SetActive(last && mobile);
            }

            if (this.FacebookButton)
            {
                this.FacebookButton.gameObject.SetActive(last && mobile);
            }

            if (this.ShareButton)
            {
                this.ShareButton.gameObject.SetActive(last && mobile);
            }

            if (SaveButton)
            {
                // Save also hides once a GIF has been written, so each photo is exported at most
                // once.
                this.SaveButton.gameObject.SetActive(last && (savePlatform || explorerPlatform) && !Saved);
            }

            if (this.SaveButtonText && Saving)
            {
                // With a SavingTitle of "SAVING {0:0}%" and progress 0.42, the label reads SAVING
                // 42%.
                this.SaveButtonText.text = string.Format(this.SavingTitle, this.savingPercent * 100f);
            }
        }

        /// <summary>
        /// Shows each sprite for 1/fps seconds of real time, so it keeps playing when game time is
        /// paused. It then starts a fresh copy of itself to loop. With no sprites it first waits
        /// 0.1 s, so the restart never happens without yielding.
        /// </summary>
        private IEnumerator Animate()
        {
            for (int i = 0; i < sprites.Count; i++)
            {
                this.Photo.sprite = sprites[i];
                // At 30 fps, each frame stays on screen for about 0.033 s.
                yield return new WaitForSecondsRealtime(1f / fps);
            }

            if (sprites.Count <= 0)
            {
                yield return new WaitForSecondsRealtime(0.1f);
            }

            this.StartCoroutine(Animate());
        }

        /// <summary>
        /// Copies the pixels of every frame, yielding once per frame, then starts a background
        /// worker. The coroutine ends right after, and progress arrives through OnFileSaveProgress
        /// and OnFileSaved.
        /// </summary>
        private IEnumerator SaveToGIF()
        {
            Manager.Client.SendEventHit("social", "save gif", this.ScoreEvent.Text, -1, false);

            List<SA.GIF.Frame> frames = new List<SA.GIF.Frame>();

            foreach (Texture2D texture in this.textures)
            {
                SA.GIF.Frame frame = new SA.GIF.Frame()
                {
                    Width = this.width,
                    Height = this.height,
                    Data = texture.GetPixels32()
                };

                frames.Add(frame);

                yield return new WaitForEndOfFrame();
            }

            SA.GIF.Encoder encoder = new SA.GIF.Encoder(0, 15);
            // The frame delay is in milliseconds: 30 fps gives round(33.33) = 33.
            encoder.SetDelay(Mathf.RoundToInt(1000f / this.fps));

            // The file goes in persistentDataPath, named by the current local time down to
            // ten-thousandths of a second, which gives an 18-digit name.
            SA.GIF.Worker worker = new SA.GIF.Worker(System.Threading.ThreadPriority.Normal)
            {
                m_Encoder = encoder,
                m_Frames = frames,
                m_FilePath = Application.persistentDataPath + "/" + DateTime.Now.ToString("yyyyMMddHHmmssffff") + ".gif",
                m_OnFileSaved = OnFileSaved,
                m_OnFileSaveProgress = OnFileSaveProgress
            };

            worker.Start();
        }

        /// <summary>
        /// Frees the per-frame textures and sprites, then removes the raw frame folder and its
        /// contents. Any failure there, such as a missing folder, is only logged.
        /// </summary>
        private void OnDestroy()
        {
            foreach (Texture2D texture in this.textures)
            {
                Destroy(texture);
            }

            foreach (Sprite sprite in this.sprites)
            {
                Destroy(sprite);
            }

            try
            {
                Directory.Delete(this.ScoreEvent.RawAnimation, true);
            }
            catch (Exception e)
            {
                Debug.Log(e);
            }
        }

        /// <summary>
        /// Marks the export as done, which hides the save button in Update, and asks the system to
        /// open the folder that holds the GIF.
        /// </summary>
        private void OnFileSaved(int id, string path)
        {
            this.Saved = true;
            this.Saving = false;
            string folderPath = Path.GetDirectoryName(path);
            System.Diagnostics.Process.Start("file://" + folderPath);
        }

        /// <summary>
        /// The value is stored as received; Update multiplies it by 100 for the label.
        /// </summary>
        private void OnFileSaveProgress(int id, float percent)
        {
            this.savingPercent = percent;
        }
    }
}
