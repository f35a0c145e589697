// Stand-in for Unity's RenderTexture: an image a camera renders into, and the static active target
// that Texture2D.ReadPixels reads from. The renderer draws nothing, so its pixels are black.
namespace UnityEngine
{
    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>The target that rendering and ReadPixels use; null means the screen.</summary>
        public static RenderTexture active { get; set; }
    }
}
