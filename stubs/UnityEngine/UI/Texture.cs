// Stand-in for Unity's Texture and its sampling settings (TextureWrapMode, FilterMode): the base of
// images, with a size and the settings that would govern how it is sampled when drawn.
namespace UnityEngine
{
    public enum TextureWrapMode
    {
        Repeat = 0,
        Clamp = 1
    }

    public enum FilterMode
    {
        Bilinear = 1
    }

    public abstract class Texture : Object
    {
        /// <summary>Width in pixels.</summary>
        public virtual int width { get; set; }

        /// <summary>Height in pixels.</summary>
        public virtual int height { get; set; }

        public TextureWrapMode wrapMode { get; set; } = TextureWrapMode.Repeat;

        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;

        /// <summary>Anisotropic filtering level, 0 (off) to 16.</summary>
        public int anisoLevel { get; set; } = 1;
    }
}
