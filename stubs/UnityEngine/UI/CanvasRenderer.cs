// Stand-in for Unity's CanvasRenderer: the per-element tint (colour and alpha) that multiplies a UI
// graphic's own colour; fades and tweens set it. Nothing is drawn.
namespace UnityEngine
{
    public sealed class CanvasRenderer : Component
    {
        private Color tint = Color.white;

        public void SetColor(Color color)
        {
            tint = color;
        }

        public Color GetColor()
        {
            return tint;
        }

        public void SetAlpha(float alpha)
        {
            tint.a = alpha;
        }
    }
}
