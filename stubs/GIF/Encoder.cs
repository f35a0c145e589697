// Stand-in for SA.GIF's Encoder (Stan's Assets GIF recorder): turns frames into an animated
// GIF89a file; here the frames are handed to the Sdcb.SimdCodecs.Gif package, which builds the
// palette, compresses each frame with LZW and writes the loop extension.
using System;
using System.Collections.Generic;
using System.IO;
using Sdcb.SimdCodecs.Gif;

namespace SA.GIF
{
    /// <summary>
    /// Collects frames (Start, AddFrame) and writes them as one animated GIF (Finish).
    /// </summary>
    public class Encoder
    {
        private readonly int m_Repeat;
        private int m_Delay;
        private int m_Width;
        private int m_Height;
        private Stream m_Stream;
        private readonly List<GifAnimationFrame> m_Frames = new List<GifAnimationFrame>();

        /// <summary>
        /// repeat: -1 plays once, 0 loops forever, n repeats n times after the first play.
        /// quality: 1 (best) to 100 (fastest) colour sampling; the package's quantizer picks the
        /// palette itself, so the value is not used.
        /// </summary>
        public Encoder(int repeat, int quality)
        {
            m_Repeat = repeat;
        }

        /// <summary>Delay of each following frame, in milliseconds.</summary>
        public void SetDelay(int ms)
        {
            m_Delay = Math.Max(0, ms);
        }

        /// <summary>Begins a GIF on the given stream; frames added after this go into it.</summary>
        public void Start(Stream os)
        {
            m_Stream = os;
            m_Frames.Clear();
            m_Width = 0;
            m_Height = 0;
        }

        /// <summary>
        /// Adds a frame. The first frame sets the size of the image; its rows are turned so the
        /// top row comes first, as GIF stores them.
        /// </summary>
        public void AddFrame(Frame frame)
        {
            if (m_Stream == null)
            {
                throw new InvalidOperationException("Call Start before AddFrame.");
            }
            if (m_Frames.Count == 0)
            {
                m_Width = frame.Width;
                m_Height = frame.Height;
            }
            if (frame.Width != m_Width || frame.Height != m_Height || frame.Data == null || frame.Data.Length < m_Width * m_Height)
            {
                throw new ArgumentException("A frame must be " + m_Width + "x" + m_Height + " with that many pixels.");
            }

            byte[] rgb = new byte[m_Width * m_Height * 3];
            for (int y = 0; y < m_Height; y++)
            {
                int source = (m_Height - 1 - y) * m_Width;
                int target = y * m_Width * 3;
                for (int x = 0; x < m_Width; x++)
                {
                    var c = frame.Data[source + x];
                    rgb[target++] = c.r;
                    rgb[target++] = c.g;
                    rgb[target++] = c.b;
                }
            }
            m_Frames.Add(new GifAnimationFrame(rgb, TimeSpan.FromMilliseconds(m_Delay)));
        }

        /// <summary>Writes the GIF with every added frame to the stream and flushes it.</summary>
        public void Finish()
        {
            if (m_Stream == null || m_Frames.Count == 0)
            {
                throw new InvalidOperationException("Nothing to write: call Start and AddFrame first.");
            }
            // The package counts plays: 0 forever, 1 once (no loop extension), n plays.
            int plays = m_Repeat < 0 ? 1 : (m_Repeat == 0 ? 0 : m_Repeat + 1);
            byte[] gif = GifEncoder.EncodeAnimation(m_Frames, m_Width, m_Height, 3, new GifEncodeOptions { LoopCount = plays });
            m_Stream.Write(gif, 0, gif.Length);
            m_Stream.Flush();
            m_Frames.Clear();
            m_Stream = null;
        }
    }
}
