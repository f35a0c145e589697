// Stand-in for Unity Standard Assets' CinematicEffects AntiAliasing: a camera image effect (SMAA or
// FXAA) switched on and off through enabled; nothing is drawn here, so it keeps its settings.
using UnityEngine;

namespace UnityStandardAssets.CinematicEffects
{
    /// <summary>Anti-aliasing image effect on a camera; on while enabled.</summary>
    public class AntiAliasing : MonoBehaviour
    {
    }
}
