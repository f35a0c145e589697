// Stand-in for Unity's SkinnedMeshRenderer: a Renderer for a (blank) skinned mesh; draws nothing.
namespace UnityEngine
{
    /// <summary>Renderer of a skinned mesh; everything it does is in <see cref="Renderer"/>.</summary>
    public class SkinnedMeshRenderer : Renderer
    {
    }
}
