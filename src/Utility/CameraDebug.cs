/*
 * Logs the frame number and object name before and after each render of the camera on this
 * GameObject.
 */
using FullInspector;
using UnityEngine;

namespace Crossing.Utility
{
    /// <summary>
    /// Logs camera behaviors to the editor console.
    /// </summary>
    public class CameraDebug : BaseBehavior 
    {
        private Camera camera;

        protected override void Awake()
        {
            base.Awake();
            camera = GetComponent<Camera>();
            if (!camera)
            {
                // Without a Camera the render callbacks never fire, so the component removes
                // itself.
                Destroy(this);
            }
        }
    
        void OnPreRender()
        {
            UnityEngine.Debug.Log(Time.frameCount + ": " + gameObject.name + "+PreRender");
        }

        void OnPostRender()
        {
            UnityEngine.Debug.Log(Time.frameCount + ": " + gameObject.name + "+PostRender");
        }
    }
}
