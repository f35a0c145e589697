// Stand-in for SA.GIF's Recorder (Stan's Assets GIF recorder): keeps a rolling buffer of the last
// seconds of a camera's picture at a set frame rate and saves it as numbered raw RGB24 frames plus
// an info.txt ("fps;width;height") under Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace SA.GIF
{
    /// <summary>
    /// Record() captures the camera once every 1/fps real seconds (at the end of each frame),
    /// keeping at most fps * bufferSize frames; Stop() pauses; SaveRaw(path) writes the kept
    /// frames; FlushMemory() drops them.
    /// </summary>
    public class Recorder
    {
        public enum RecorderState
        {
            Idle,
            Capturing,
            Saving,
            SavedRaw
        }

        private readonly Camera m_Camera;
        private int m_Width = 320;
        private int m_Height = 200;
        private int m_FramePerSecond = 15;
        private float m_BufferSize = 3f;
        private int m_MaxFrameCount = 45;
        private float m_Time;
        private bool m_Subscribed;
        private Texture2D m_Texture;
        private readonly Queue<byte[]> m_Frames = new Queue<byte[]>();

        /// <summary>Raised with the folder of the frames after SaveRaw wrote them.</summary>
        public event Action<string> OnRawSaved;

        public Recorder(Camera camera)
        {
            m_Camera = camera;
            State = RecorderState.Idle;
        }

        public RecorderState State { get; private set; }

        /// <summary>The folder the last SaveRaw wrote to.</summary>
        public string SavedFilePath { get; private set; }

        /// <summary>
        /// Sets the frame size (with autoAspect the width follows the camera's aspect), the frame
        /// rate and the seconds kept (the GIF's loop count and quality are not used here). Drops
        /// frames already kept.
        /// </summary>
        public void Setup(bool autoAspect, int width, int height, int fps, float bufferSize, int repeat, int quality)
        {
            if (State == RecorderState.Saving)
            {
                Debug.LogWarning("Recorder is saving; Setup ignored.");
                return;
            }
            FlushMemory();

            m_Height = Mathf.Max(1, height);
            m_Width = autoAspect && m_Camera ? Mathf.RoundToInt(m_Height * m_Camera.aspect) : width;
            m_Width = Mathf.Max(1, m_Width);
            m_FramePerSecond = Mathf.Max(1, fps);
            m_BufferSize = Mathf.Max(0f, bufferSize);
            m_MaxFrameCount = Mathf.Max(1, Mathf.RoundToInt(m_BufferSize * m_FramePerSecond));
        }

        /// <summary>Starts (or resumes) capturing.</summary>
        public void Record()
        {
            if (State == RecorderState.Saving)
            {
                return;
            }
            State = RecorderState.Capturing;
            if (!m_Subscribed)
            {
                EngineLoop.OnLateFrame += OnLateFrame;
                m_Subscribed = true;
            }
        }

        /// <summary>Stops capturing; the frames are kept for SaveRaw.</summary>
        public void Stop()
        {
            if (m_Subscribed)
            {
                EngineLoop.OnLateFrame -= OnLateFrame;
                m_Subscribed = false;
            }
            if (State == RecorderState.Capturing)
            {
                State = RecorderState.Idle;
            }
        }

        /// <summary>Drops the kept frames; a recorder that had saved becomes idle again.</summary>
        public void FlushMemory()
        {
            if (State == RecorderState.Saving)
            {
                return;
            }
            m_Frames.Clear();
            m_Time = 0f;
            if (State == RecorderState.SavedRaw)
            {
                State = RecorderState.Idle;
            }
        }

        /// <summary>
        /// Stops capturing and writes the kept frames, oldest first, as 0.raw, 1.raw, ... (width *
        /// height * 3 bytes each, bottom row first, as Texture2D.LoadRawTextureData reads RGB24)
        /// and info.txt into persistentDataPath/relativePath, then raises OnRawSaved.
        /// </summary>
        public void SaveRaw(string relativePath)
        {
            if (State == RecorderState.Saving)
            {
                return;
            }
            Stop();
            State = RecorderState.Saving;

            string folder = Path.Combine(Application.persistentDataPath, relativePath);
            try
            {
                Directory.CreateDirectory(folder);
                int index = 0;
                foreach (byte[] frame in m_Frames)
                {
                    File.WriteAllBytes(Path.Combine(folder, index.ToString(CultureInfo.InvariantCulture) + ".raw"), frame);
                    index++;
                }
                File.WriteAllText(Path.Combine(folder, "info.txt"), string.Format(CultureInfo.InvariantCulture, "{0};{1};{2}", m_FramePerSecond, m_Width, m_Height));
            }
            catch (Exception e)
            {
                Debug.LogError("Recorder could not save to " + folder + ": " + e.Message);
                State = RecorderState.Idle;
                return;
            }

            SavedFilePath = folder;
            State = RecorderState.SavedRaw;
            if (OnRawSaved != null)
            {
                OnRawSaved(folder);
            }
        }

        private void OnLateFrame()
        {
            if (State != RecorderState.Capturing)
            {
                return;
            }
            m_Time += Time.unscaledDeltaTime;
            float timePerFrame = 1f / m_FramePerSecond;
            if (m_Time < timePerFrame)
            {
                return;
            }
            m_Time %= timePerFrame;
            Capture();
        }

        /// <summary>Reads the camera's picture into the buffer, reusing the oldest frame when full.</summary>
        private void Capture()
        {
            if (!m_Camera)
            {
                return;
            }
            if (!m_Texture || m_Texture.width != m_Width || m_Texture.height != m_Height)
            {
                m_Texture = new Texture2D(m_Width, m_Height, TextureFormat.RGB24, false);
            }

            RenderTexture previous = RenderTexture.active;
            RenderTexture.active = m_Camera.targetTexture;
            m_Texture.ReadPixels(new Rect(0, 0, m_Width, m_Height), 0, 0);
            RenderTexture.active = previous;
            Color32[] pixels = m_Texture.GetPixels32();

            int size = m_Width * m_Height * 3;
            byte[] frame = null;
            while (m_Frames.Count >= m_MaxFrameCount)
            {
                frame = m_Frames.Dequeue();
            }
            if (frame == null || frame.Length != size)
            {
                frame = new byte[size];
            }
            for (int i = 0, j = 0; i < pixels.Length && j < size; i++)
            {
                frame[j++] = pixels[i].r;
                frame[j++] = pixels[i].g;
                frame[j++] = pixels[i].b;
            }
            m_Frames.Enqueue(frame);
        }
    }
}
