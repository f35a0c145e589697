// Stand-in for Unity's Renderer: draws nothing; keeps enabled and its materials, gives world
// bounds from its local box and transform, and is visible when an enabled camera sees that box.
using UnityEngine;

namespace UnityEngine
{
    /// <summary>
    /// Base of every renderer. The art is blank, so the shape is a local box (a unit cube unless
    /// <see cref="localBounds"/> is set) placed by the transform.
    /// </summary>
    public class Renderer : Component
    {
        private bool rendererEnabled = true;
        private Material[] sharedMaterialList = new Material[0];
        private Bounds localBox = new Bounds(Vector3.zero, Vector3.one);

        /// <summary>A disabled renderer is not drawn and is never visible.</summary>
        public bool enabled
        {
            get { return rendererEnabled; }
            set { rendererEnabled = value; }
        }

        /// <summary>The first shared material (an asset that other renderers may use too).</summary>
        public Material sharedMaterial
        {
            get { return sharedMaterialList.Length > 0 ? sharedMaterialList[0] : null; }
            set
            {
                if (sharedMaterialList.Length == 0)
                {
                    sharedMaterialList = new Material[1];
                }
                else
                {
                    sharedMaterialList = (Material[])sharedMaterialList.Clone();
                }
                sharedMaterialList[0] = value;
            }
        }

        /// <summary>
        /// The first material, copied for this renderer on first use, so changes to it leave the
        /// shared asset alone. Null when the renderer has no material.
        /// </summary>
        public Material material
        {
            get
            {
                Material shared = sharedMaterial;
                if (shared == null)
                {
                    return null;
                }
                if (!shared.IsInstanceOf(this))
                {
                    shared = shared.InstanceFor(this);
                    sharedMaterial = shared;
                }
                return shared;
            }
            set { sharedMaterial = value; }
        }

        /// <summary>The box of the blank mesh in local space (Unity 2021.2+ names it so).</summary>
        public Bounds localBounds
        {
            get { return localBox; }
            set { localBox = value; }
        }

        /// <summary>World axis-aligned box around the local box moved by the transform.</summary>
        public Bounds bounds
        {
            get
            {
                Vector3 min = localBox.min;
                Vector3 max = localBox.max;
                Transform t = transform;
                Bounds world = new Bounds(t.TransformPoint(min), Vector3.zero);
                for (int i = 1; i < 8; i++)
                {
                    Vector3 corner = new Vector3(
                        (i & 1) != 0 ? max.x : min.x,
                        (i & 2) != 0 ? max.y : min.y,
                        (i & 4) != 0 ? max.z : min.z);
                    world.Encapsulate(t.TransformPoint(corner));
                }
                return world;
            }
        }

        /// <summary>
        /// True when the renderer is enabled, its object is active, and an enabled camera whose
        /// culling mask holds the object's layer has part of the world box inside its view.
        /// </summary>
        public bool isVisible
        {
            get
            {
                if (!rendererEnabled || !gameObject.activeInHierarchy)
                {
                    return false;
                }
                int layerBit = 1 << gameObject.layer;
                foreach (Camera camera in Cameras())
                {
                    if (camera != null && camera.isActiveAndEnabled && (camera.cullingMask & layerBit) != 0 && SeenBy(camera))
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        private static Camera[] cameras = new Camera[0];
        private static int camerasFrame = -1;

        /// <summary>The cameras of the scenes, looked up once per frame.</summary>
        private static Camera[] Cameras()
        {
            if (camerasFrame != Time.frameCount)
            {
                cameras = Object.FindObjectsOfType<Camera>();
                camerasFrame = Time.frameCount;
            }
            return cameras;
        }

        private bool SeenBy(Camera camera)
        {
            Bounds world = bounds;
            Vector3 min = world.min;
            Vector3 max = world.max;
            bool anyInFront = false;
            float nearest = float.PositiveInfinity;
            float left = float.PositiveInfinity;
            float right = float.NegativeInfinity;
            float bottom = float.PositiveInfinity;
            float top = float.NegativeInfinity;
            for (int i = 0; i < 8; i++)
            {
                Vector3 corner = new Vector3(
                    (i & 1) != 0 ? max.x : min.x,
                    (i & 2) != 0 ? max.y : min.y,
                    (i & 4) != 0 ? max.z : min.z);
                Vector3 viewport = camera.WorldToViewportPoint(corner);
                if (viewport.z <= 0f)
                {
                    continue;
                }
                anyInFront = true;
                nearest = Mathf.Min(nearest, viewport.z);
                left = Mathf.Min(left, viewport.x);
                right = Mathf.Max(right, viewport.x);
                bottom = Mathf.Min(bottom, viewport.y);
                top = Mathf.Max(top, viewport.y);
            }
            if (!anyInFront || nearest > camera.farClipPlane)
            {
                return false;
            }
            // Corners behind the camera are left out, so a box that straddles the camera plane
            // counts as seen when its front part overlaps the view.
            return right >= 0f && left <= 1f && top >= 0f && bottom <= 1f;
        }
    }
}
