// Stand-in for Unity's Sprite: a rectangle of a texture, as UI images show it. Nothing is drawn
// and nothing reads a sprite back, so it keeps neither texture nor rectangle.
namespace UnityEngine
{
    public sealed class Sprite : Object
    {
        private Sprite()
        {
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite();
        }
    }
}
