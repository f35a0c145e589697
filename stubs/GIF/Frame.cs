// Stand-in for SA.GIF's Frame (Stan's Assets GIF recorder): one picture handed to the encoder,
// its size and its pixels as Unity's GetPixels32 gives them (bottom row first).
using UnityEngine;

namespace SA.GIF
{
    /// <summary>One frame for the encoder: Width by Height pixels, bottom row first.</summary>
    public class Frame
    {
        public int Width;
        public int Height;
        public Color32[] Data;
    }
}
