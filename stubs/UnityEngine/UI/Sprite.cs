// Stand-in for Unity's Sprite: a rectangle of a texture with a pivot, as UI images show it.
namespace UnityEngine
{
    public sealed class Sprite : Object
    {
        private Texture2D m_Texture;
        private Rect m_Rect;
        private Vector2 m_Pivot;

        private Sprite()
        {
        }

        /// <summary>
        /// A sprite showing <paramref name="rect"/> (in pixels) of the texture; the pivot is given
        /// relative to the rect (0..1) and kept in pixels.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            Sprite sprite = new Sprite();
            sprite.m_Texture = texture;
            sprite.m_Rect = rect;
            sprite.m_Pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
            return sprite;
        }

        public Texture2D texture
        {
            get { return m_Texture; }
        }

        public Rect rect
        {
            get { return m_Rect; }
        }

        /// <summary>The pivot in pixels from the rect's bottom left.</summary>
        public Vector2 pivot
        {
            get { return m_Pivot; }
        }
    }
}
