// Stand-in for SA.GIF's Worker (Stan's Assets GIF recorder): encodes a list of frames to a GIF
// file on a background thread, reporting progress and completion from that thread.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using UnityEngine;

namespace SA.GIF
{
    /// <summary>
    /// Set m_Encoder, m_Frames, m_FilePath and the callbacks, then Start(). Progress (0..1 per
    /// frame encoded) and the saved path arrive on the worker thread, tagged with this worker's id.
    /// </summary>
    public class Worker
    {
        private static int s_WorkerId = 1;

        private readonly Thread m_Thread;
        private readonly int m_Id;

        public List<Frame> m_Frames;
        public Encoder m_Encoder;
        public string m_FilePath;
        public Action<int, string> m_OnFileSaved;
        public Action<int, float> m_OnFileSaveProgress;

        public Worker(ThreadPriority priority)
        {
            m_Id = Interlocked.Increment(ref s_WorkerId) - 1;
            m_Thread = new Thread(Run);
            m_Thread.Priority = priority;
            m_Thread.IsBackground = true;
            m_Thread.Name = "GIF Worker " + m_Id;
        }

        public void Start()
        {
            m_Thread.Start();
        }

        private void Run()
        {
            try
            {
                string folder = Path.GetDirectoryName(m_FilePath);
                if (!string.IsNullOrEmpty(folder))
                {
                    Directory.CreateDirectory(folder);
                }

                using (FileStream stream = new FileStream(m_FilePath, FileMode.Create, FileAccess.Write, FileShare.None))
                {
                    m_Encoder.Start(stream);
                    for (int i = 0; i < m_Frames.Count; i++)
                    {
                        m_Encoder.AddFrame(m_Frames[i]);
                        if (m_OnFileSaveProgress != null)
                        {
                            m_OnFileSaveProgress(m_Id, (float) (i + 1) / m_Frames.Count);
                        }
                    }
                    m_Encoder.Finish();
                }

                if (m_OnFileSaved != null)
                {
                    m_OnFileSaved(m_Id, m_FilePath);
                }
            }
            catch (Exception e)
            {
                // An exception left on a worker thread would end the whole program.
                Debug.LogError("GIF worker " + m_Id + " (" + m_FilePath + "): " + e);
            }
        }
    }
}
