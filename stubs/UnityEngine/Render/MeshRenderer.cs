// Stand-in for Unity's MeshRenderer: a Renderer for a (blank) static mesh; draws nothing.
namespace UnityEngine
{
    /// <summary>Renderer of a static mesh; everything it does is in <see cref="Renderer"/>.</summary>
    public class MeshRenderer : Renderer
    {
    }
}
