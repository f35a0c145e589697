// Stand-in for Unity's Camera: a perspective view from its transform (left-handed: +z forward,
// +y up) with the screen-space maths of Unity; Render draws nothing but sends the camera's scripts
// OnPreRender and OnPostRender.
using System;
using System.Reflection;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        private static Camera cachedMain;
        private static int cachedMainFrame = -1;

        [SerializeField]
        private float m_FieldOfView = 60f;

        [SerializeField]
        private float m_NearClipPlane = 0.3f;

        [SerializeField]
        private float m_FarClipPlane = 1000f;

        [SerializeField]
        private int m_CullingMask = -1;

        [SerializeField]
        private bool m_HDR;

        [SerializeField]
        private RenderTexture m_TargetTexture;

        /// <summary>
        /// The first enabled camera tagged "MainCamera"; without one, the first enabled camera,
        /// then any camera. Looked up once per frame.
        /// </summary>
        public static Camera main
        {
            get
            {
                if (cachedMainFrame == Time.frameCount && cachedMain != null && cachedMain.isActiveAndEnabled)
                {
                    return cachedMain;
                }
                Camera tagged = null;
                Camera firstEnabled = null;
                Camera first = null;
                foreach (Camera camera in Object.FindObjectsOfType<Camera>())
                {
                    if (first == null)
                    {
                        first = camera;
                    }
                    if (!camera.enabled)
                    {
                        continue;
                    }
                    if (firstEnabled == null)
                    {
                        firstEnabled = camera;
                    }
                    if (camera.gameObject.tag == "MainCamera")
                    {
                        tagged = camera;
                        break;
                    }
                }
                cachedMain = tagged != null ? tagged : firstEnabled != null ? firstEnabled : first;
                cachedMainFrame = Time.frameCount;
                return cachedMain;
            }
        }

        /// <summary>Vertical field of view in degrees.</summary>
        public float fieldOfView
        {
            get { return m_FieldOfView; }
            set { m_FieldOfView = value; }
        }

        public float farClipPlane
        {
            get { return m_FarClipPlane; }
            set { m_FarClipPlane = value; }
        }

        public int cullingMask
        {
            get { return m_CullingMask; }
            set { m_CullingMask = value; }
        }

        /// <summary>High dynamic range rendering (the old name of allowHDR).</summary>
        public bool hdr
        {
            get { return m_HDR; }
            set { m_HDR = value; }
        }

        /// <summary>Where the camera draws; null means the screen.</summary>
        public RenderTexture targetTexture
        {
            get { return m_TargetTexture; }
            set { m_TargetTexture = value; }
        }

        public int pixelWidth
        {
            get { return m_TargetTexture != null ? m_TargetTexture.width : Screen.width; }
        }

        public int pixelHeight
        {
            get { return m_TargetTexture != null ? m_TargetTexture.height : Screen.height; }
        }

        /// <summary>Width divided by height of what the camera draws into.</summary>
        public float aspect
        {
            get
            {
                int h = pixelHeight;
                return h > 0 ? (float)pixelWidth / h : 1f;
            }
        }

        private float TanHalfFov
        {
            get { return Mathf.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad); }
        }

        /// <summary>The point in the camera's space (scale ignored): x right, y up, z forward.</summary>
        private Vector3 ToCameraSpace(Vector3 worldPoint)
        {
            Transform t = transform;
            return Quaternion.Inverse(t.rotation) * (worldPoint - t.position);
        }

        /// <summary>x and y from 0 (bottom left) to 1 (top right); z is the depth in world units.</summary>
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 p = ToCameraSpace(position);
            float tanHalf = TanHalfFov;
            float x = p.x / (p.z * tanHalf * aspect);
            float y = p.y / (p.z * tanHalf);
            return new Vector3((x + 1f) * 0.5f, (y + 1f) * 0.5f, p.z);
        }

        /// <summary>x and y in pixels from the bottom left; z is the depth in world units.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
        }

        /// <summary>The ray from the near plane through a screen pixel (z is ignored).</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            float tanHalf = TanHalfFov;
            float ndcX = pixelWidth > 0 ? position.x / pixelWidth * 2f - 1f : 0f;
            float ndcY = pixelHeight > 0 ? position.y / pixelHeight * 2f - 1f : 0f;
            Vector3 local = new Vector3(ndcX * tanHalf * aspect, ndcY * tanHalf, 1f);
            Transform t = transform;
            Vector3 direction = t.rotation * local;
            Vector3 origin = t.position + direction * m_NearClipPlane;
            return new Ray(origin, direction.normalized);
        }

        /// <summary>Renders now (a blank frame) and sends OnPreRender and OnPostRender.</summary>
        public void Render()
        {
            SendRenderMessage("OnPreRender");
            SendRenderMessage("OnPostRender");
        }

        private void SendRenderMessage(string message)
        {
            foreach (MonoBehaviour script in GetComponents<MonoBehaviour>())
            {
                if (script == null || !script.enabled)
                {
                    continue;
                }
                for (Type type = script.GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType)
                {
                    MethodInfo method = type.GetMethod(message,
                        BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                        null, Type.EmptyTypes, null);
                    if (method != null)
                    {
                        method.Invoke(script, null);
                        break;
                    }
                }
            }
        }
    }
}
