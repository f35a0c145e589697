/*
 * Aims a normally disabled camera at score events and renders single frames from it on request.
 * LookAt accepts an event only when it lies within the distance window and no BlockLayers collider
 * is in between. It then sets a target rotation and field of view that Update eases toward each
 * frame. CaptureScreenshot renders once, reads the pixels back from the camera's target texture,
 * and blocks LookAt while it runs.
 */
using Crossing.Levels;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Crossing.Utility
{
    public class PhotoCamera : MonoBehaviour 
    {
        public LayerMask BlockLayers;
        public float Priority;
        public float MinDistance = 10.0f;
        public float MaxDistance = 150.0f;
        public bool Rotates = true;
        public bool Zooms = true;

        private Camera camera;
        private bool capturing;
        private float desiredFov;
        private Quaternion desiredRotation;
        private ScoreEvent currentEvent;
    
        private void Awake()
        {
            camera = GetComponent<Camera>();
            // The camera is disabled so it draws only when CaptureScreenshot calls Render.
            camera.enabled = false;
        }

        // Use this for initialization
        void Start() 
        {
            desiredRotation = transform.rotation;
            desiredFov = camera.fieldOfView;
        }
    
        // Update is called once per frame
        void Update() 
        {
            // A factor of 0.8 per frame closes 80% of the remaining gap each frame and 96% after
            // two, so easing speed depends on frame rate.
            transform.rotation = Quaternion.Slerp(transform.rotation, desiredRotation, 0.8f);
            camera.fieldOfView = Mathf.Lerp(camera.fieldOfView, desiredFov, 0.8f);
        }

        public IEnumerator CaptureScreenshot(ScoreEvent scoreEvent)
        {
            capturing = true;
            if (!camera)
            {
                yield break;
            }

            currentEvent = scoreEvent;

            camera.Render();
            yield return new WaitForEndOfFrame();
            if (!camera)
            {
                yield break;
            }
            //Take a screenshot from the perspective of the current camera
            RenderTexture oldRenderTexture = RenderTexture.active;
            // ReadPixels copies from the active render texture, so the camera's target texture is
            // made active and the previous one is restored afterwards.
            RenderTexture.active = camera.targetTexture;
            Texture2D screenshot = new Texture2D(camera.targetTexture.width, 
                                                 camera.targetTexture.height, 
                                                 TextureFormat.RGB24, false);
            screenshot.ReadPixels(new Rect(0, 0, 
                camera.targetTexture.width, 
                camera.targetTexture.height), 0, 0);
            screenshot.Apply();
            Debug.Log("Screenshot", this);
            RenderTexture.active = oldRenderTexture;
            // Nothing keeps the screenshot, so its texture is released at once.
            Destroy(screenshot);

            capturing = false;
        }

        public virtual bool LookAt(ScoreEvent scoreEvent)
        {
            if (capturing)
            {
                return false;
            }
            Vector3 pos = scoreEvent.Position;
            if (scoreEvent.Velocity != null)
            {
                // Leads moving targets by 0.2 seconds of travel: a velocity of (10, 0, 0) shifts
                // the aim point 2 units along x.
                pos += (scoreEvent.Velocity.Value * 0.2f);
            }
            Vector3 toPos = pos - transform.position;
            float lookDistance = toPos.magnitude;
            Vector3 toDirection = toPos.normalized;

            if (lookDistance < MinDistance || lookDistance > MaxDistance)
            {
                return false;
            }
            Ray r = new Ray(transform.position, toDirection);
            bool blocked = Physics.Raycast(r, lookDistance, BlockLayers);
            if (blocked)
            {
                return false;
            }
            if (Rotates)
            {
                desiredRotation = Quaternion.LookRotation(toDirection, Vector3.up);
            }
            if (Zooms)
            {
                // Fits a random half-size of 3 to 6 units at the target distance: a half-size of 5
                // at distance 50 gives 2 * atan(0.1) = 11.4 degrees.
                desiredFov = 2.0f * Mathf.Atan2(Random.Range(3.0f, 6.0f), lookDistance) * Mathf.Rad2Deg;
            }
            return true;
        }

        private void OnDestroy() 
        {
        
        }
    }
}
