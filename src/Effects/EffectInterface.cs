/*
 * Places pooled and one-off UI effects on a canvas at points that follow world positions. Awake
 * records the singleton, the canvas and this RectTransform; Start builds the score and dialog
 * pools, so pooled spawns need Start to have run first. Each spawn helper projects a world point
 * through the canvas camera into this rectangle's local space and parents the new object here
 * without keeping world coordinates. The public Score, ChatDialog and GoalText calls drop empty
 * lines, spawn, then hand the text to the effect's Initialize.
 */
using System;
using Crossing.Cameras;
using UnityEngine;
using UnityEngine.UI;

namespace Crossing.Effects
{
    public class EffectInterface : MonoBehaviour
    {
        public ScoreEffect ScoreEffectPrefab;
        public DialogEffect ChatDialogEffectPrefab;
        public GoalTextEffect GoalTextEffectPrefab;

        [HideInInspector]
        public FastPool ScorePool;
        [HideInInspector]
        public FastPool DialogPool;

        /// <summary>
        /// Set in Awake; ScoreEffect and GoalTextEffect read it every frame to project positions,
        /// and ScoreEffect returns itself to ScorePool through it.
        /// </summary>
        public static EffectInterface Instance;

        private Canvas canvas;
        private RectTransform rectTransform;

        protected void Awake()
        {
            Instance = this;
            rectTransform = GetComponent<RectTransform>();
            canvas = GetComponentInParent<Canvas>();
        }

        // Use this for initialization
        void Start()
        {
            ScorePool = new FastPool(ScoreEffectPrefab.gameObject, transform, false, 0, 16);
            ScorePool.Init(transform);
            ScorePool.NotificationType = PoolItemNotificationType.Interface;

            DialogPool = new FastPool(ChatDialogEffectPrefab.gameObject, transform, false, 0, 16);
            DialogPool.Init(transform);
            DialogPool.NotificationType = PoolItemNotificationType.Interface;
        }

        // Update is called once per frame
        void Update()
        {
            if (Input.GetKeyDown(KeyCode.I) && Application.isEditor)
            {
                canvas.enabled = !canvas.enabled;
            }
        }

        /// <summary>
        /// Returns null when the point is behind the camera or cannot be mapped into this
        /// rectangle, and callers then keep their previous on-screen position. A negative dot
        /// product between camera forward and the direction to the point means an angle over 90
        /// degrees; a point straight behind gives -1.
        /// </summary>
        public Vector2? WorldToInterfacePosition(Vector3 worldPosition)
        {
            // The world position is behind the camera
            if (Vector3.Dot(canvas.worldCamera.transform.forward, (worldPosition - canvas.worldCamera.transform.position).normalized) < 0)
            {
                return null;
            }
            var screenPoint = RectTransformUtility.WorldToScreenPoint(canvas.worldCamera, worldPosition);

            Vector2 localPoint;
            if (RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, screenPoint, canvas.worldCamera, out localPoint))
            {
                return localPoint;
            }

            return null;
        }

        /// <summary>
        /// When ignoreCameraCulling is true the projection call is skipped by short-circuit and the
        /// object always spawns at the preset local point (-1, 1); GoalTextEffect then moves it
        /// itself each frame.
        /// </summary>
        private GameObject SpawnWorld(GameObject prefab, Vector3 worldPosition, bool ignoreCameraCulling = false)
        {
            var screenPoint = RectTransformUtility.WorldToScreenPoint(canvas.worldCamera, worldPosition);

            // Initialised because the out assignment below does not run when ignoreCameraCulling
            // is true.
            Vector2 localPoint = new Vector2(-1f, 1f);

            if (ignoreCameraCulling || RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, screenPoint, canvas.worldCamera, out localPoint))
            {
                // Spawn effect
                var instance = Instantiate(prefab);
                instance.name = prefab.gameObject.name;
                var instanceRectTransform = instance.GetComponent<RectTransform>();
                // worldPositionStays false keeps the prefab's local scale and rotation under this
                // rectangle, and localPosition is then set directly in interface units.
                instanceRectTransform.SetParent(rectTransform, false);
                instanceRectTransform.localPosition = localPoint;
                return instance;
            }
            return null;
        }

        /// <summary>
        /// Like SpawnWorld but takes the object from a pool and never ignores the projection;
        /// returns null, spawning nothing, when the point can't be mapped.
        /// </summary>
        private GameObject SpawnWorldFromPool(FastPool pool, Vector3 worldPosition)
        {
            var screenPoint = RectTransformUtility.WorldToScreenPoint(canvas.worldCamera, worldPosition);

            Vector2 localPoint;
            if (RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, screenPoint, canvas.worldCamera, out localPoint))
            {
                // Spawn effect
                var instance = pool.FastInstantiate(null);
                var instanceRectTransform = instance.GetComponent<RectTransform>();
                instanceRectTransform.SetParent(rectTransform, false);
                instanceRectTransform.localPosition = localPoint;
                return instance;
            }
            return null;
        }

        /// <summary>
        /// Places a fresh instance at a position already in this rectangle's local space and
        /// schedules its destruction after destroyTime seconds, 5 by default.
        /// </summary>
        private GameObject SpawnScreen(GameObject prefab, Vector2 screenPosition, float destroyTime = 5)
        {
            // Spawn effect
            var instance = Instantiate(prefab);
            instance.gameObject.name = prefab.gameObject.name;
            var instanceRectTransform = instance.GetComponent<RectTransform>();
            instanceRectTransform.SetParent(rectTransform, false);
            instanceRectTransform.localPosition = screenPosition;

            Destroy(instance, destroyTime);
            return instance;
        }

        /// <summary>
        /// Pooled score popup; the ScoreEffect it initialises returns itself to ScorePool when its
        /// fade ends.
        /// </summary>
        public void Score(Vector3 worldPosition, string line)
        {
            if (String.IsNullOrEmpty(line))
            {
                return;
            }

            var instance = SpawnWorldFromPool(ScorePool, worldPosition);
            // Null when the world point could not be projected, so nothing is shown.
            if (instance)
            {
                var scoreEffect = instance.GetComponent<ScoreEffect>();
                scoreEffect.Initialize(worldPosition, line);
            }
        }

        /// <summary>
        /// Pooled dialog that follows a live Transform; a destroyed target or an empty line spawns
        /// nothing.
        /// </summary>
        public void ChatDialog(Transform target, string line, Color color, float duration = 0)
        {
            if (String.IsNullOrEmpty(line) || !target)
            {
                return;
            }

            var instance = SpawnWorldFromPool(DialogPool, target.position);
            if (!instance)
            {
                return;
            }

            var dialogEffect = instance.GetComponentInChildren<DialogEffect>();
            dialogEffect.Initialize(target, line, color, duration);
        }

        /// <summary>
        /// Fixed-point variant: uses a fresh instance of the dialog prefab instead of DialogPool.
        /// </summary>
        public void ChatDialog(Vector3 worldPosition, string line, Color color, float duration = 0)
        {
            if (String.IsNullOrEmpty(line))
            {
                return;
            }

            var instance = SpawnWorld(ChatDialogEffectPrefab.gameObject, worldPosition);
            if (!instance)
            {
                return;
            }

            var dialogEffect = instance.GetComponentInChildren<DialogEffect>();
            dialogEffect.Initialize(worldPosition, line, color, duration);
        }

        /// <summary>
        /// Always spawns, even off-screen, and returns the effect so the caller can later call
        /// SetLine or Destroy on it; returns null only for an empty line or a missing target.
        /// </summary>
        public GoalTextEffect GoalText(Transform target, string line, Vector3? offset = null)
        {
            if (String.IsNullOrEmpty(line) || !target)
            {
                return null;
            }

            var instance = SpawnWorld(GoalTextEffectPrefab.gameObject, target.position, true);
            if (!instance)
            {
                return null;
            }

            var goalEffect = instance.GetComponentInChildren<GoalTextEffect>();
            goalEffect.Initialize(target, line, offset);
            return goalEffect;
        }
    }
}
