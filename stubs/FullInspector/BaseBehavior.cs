// Stand-in for FullInspector's BaseBehavior: a MonoBehaviour whose fields FullInspector would
// restore in Awake. Here objects are built in code and cloned by Instantiate, which already
// carries their fields, so Awake only has to exist for the subclasses' base.Awake() calls.
using UnityEngine;

namespace FullInspector
{
    public class BaseBehavior : MonoBehaviour
    {
        /// <summary>
        /// Where FullInspector restores the serialized state; nothing is left to restore here.
        /// </summary>
        protected virtual void Awake()
        {
        }
    }
}
