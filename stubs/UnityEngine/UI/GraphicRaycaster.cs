// Stand-in for Unity's UI GraphicRaycaster: in Unity it finds the graphics of its canvas under the
// pointer; here the host delivers pointer events to the elements itself, so it only marks a canvas
// as one that takes pointer input.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : UIBehaviour
    {
    }
}
