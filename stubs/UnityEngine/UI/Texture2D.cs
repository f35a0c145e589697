// Stand-in for Unity's Texture2D and TextureFormat: an image kept in memory as pixels (bottom row
// first) with a pixel format; pixels are read as colours and loaded from raw bytes, and ReadPixels
// copies from the renderer, which draws nothing, so it reads black.
using System;

namespace UnityEngine
{
    public enum TextureFormat
    {
        /// <summary>8 bits each of red, green, blue.</summary>
        RGB24 = 3,
        /// <summary>8 bits each of red, green, blue, alpha.</summary>
        RGBA32 = 4,
        /// <summary>8 bits each of alpha, red, green, blue.</summary>
        ARGB32 = 5,
        /// <summary>8 bits each of blue, green, red, alpha.</summary>
        BGRA32 = 14
    }

    /// <summary>
    /// Only the full-size image is kept (no mip levels), so the raw data is width*height pixels.
    /// </summary>
    public sealed class Texture2D : Texture
    {
        private readonly int m_Width;
        private readonly int m_Height;
        private readonly TextureFormat m_Format;
        private readonly Color32[] m_Pixels;
        private bool m_Readable = true;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            if (width <= 0 || height <= 0)
            {
                throw new ArgumentException("Texture has out of range width / height");
            }
            m_Width = width;
            m_Height = height;
            m_Format = textureFormat;
            m_Pixels = new Color32[width * height];
        }

        public override int width
        {
            get { return m_Width; }
            set { throw new NotSupportedException("Setting width is not supported."); }
        }

        public override int height
        {
            get { return m_Height; }
            set { throw new NotSupportedException("Setting height is not supported."); }
        }

        private int BytesPerPixel
        {
            get { return m_Format == TextureFormat.RGB24 ? 3 : 4; }
        }

        private void CheckReadable()
        {
            if (!m_Readable)
            {
                throw new InvalidOperationException("Texture '" + name + "' is not readable.");
            }
        }

        /// <summary>A colour as this format stores it (RGB24 has no alpha, so alpha reads as opaque).</summary>
        private Color32 Store(Color32 c)
        {
            if (m_Format == TextureFormat.RGB24)
            {
                c.a = 255;
            }
            return c;
        }

        public Color32[] GetPixels32()
        {
            CheckReadable();
            return (Color32[])m_Pixels.Clone();
        }

        /// <summary>
        /// Copies the source rectangle of the active RenderTexture (or the screen) to the texture at
        /// (destX, destY); parts outside either image are skipped. The blank renderer gives black.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
        {
            CheckReadable();
            RenderTexture target = RenderTexture.active;
            int sourceWidth = target != null ? target.width : Screen.width;
            int sourceHeight = target != null ? target.height : Screen.height;
            int x0 = (int)source.x;
            int y0 = (int)source.y;
            int w = (int)source.width;
            int h = (int)source.height;
            Color32 black = new Color32(0, 0, 0, 255);
            for (int y = 0; y < h; y++)
            {
                int sy = y0 + y;
                int dy = destY + y;
                if (sy < 0 || sy >= sourceHeight || dy < 0 || dy >= m_Height)
                {
                    continue;
                }
                for (int x = 0; x < w; x++)
                {
                    int sx = x0 + x;
                    int dx = destX + x;
                    if (sx < 0 || sx >= sourceWidth || dx < 0 || dx >= m_Width)
                    {
                        continue;
                    }
                    m_Pixels[dy * m_Width + dx] = Store(black);
                }
            }
        }

        /// <summary>Fills the pixels from bytes laid out in the texture's format, bottom row first.</summary>
        public void LoadRawTextureData(byte[] data)
        {
            int bpp = BytesPerPixel;
            if (data == null || data.Length < m_Pixels.Length * bpp)
            {
                throw new ArgumentException("LoadRawTextureData: not enough data provided (will result in overread).");
            }
            for (int i = 0; i < m_Pixels.Length; i++)
            {
                int o = i * bpp;
                switch (m_Format)
                {
                    case TextureFormat.RGB24:
                        m_Pixels[i] = new Color32(data[o], data[o + 1], data[o + 2], 255);
                        break;
                    case TextureFormat.RGBA32:
                        m_Pixels[i] = new Color32(data[o], data[o + 1], data[o + 2], data[o + 3]);
                        break;
                    case TextureFormat.ARGB32:
                        m_Pixels[i] = new Color32(data[o + 1], data[o + 2], data[o + 3], data[o]);
                        break;
                    case TextureFormat.BGRA32:
                        m_Pixels[i] = new Color32(data[o + 2], data[o + 1], data[o], data[o + 3]);
                        break;
                }
            }
        }

        /// <summary>
        /// Uploads the pixels to the (absent) graphics card; with makeNoLongerReadable the CPU copy
        /// is given up and the pixels can no longer be read or written.
        /// </summary>
        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false)
        {
            CheckReadable();
            if (makeNoLongerReadable)
            {
                m_Readable = false;
            }
        }
    }
}
