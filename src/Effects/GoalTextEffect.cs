/*
 * Screen label that follows a world target, scaling in when the target is visible and out when
 * hidden or dismissed. EffectInterface.GoalText spawns it and calls Initialize; each Update
 * projects the target through EffectInterface and raycasts from CrossingCamera to decide
 * visibility. Destroy starts a shrink and removes the object once its scale is near zero.
 */
using Crossing.Cameras;
using UnityEngine;
using UnityEngine.UI;

namespace Crossing.Effects
{
    public class GoalTextEffect : MonoBehaviour
    {
        public Transform TargetTransform;
        public Vector3 TargetPosition;
        public Vector3 TargetPositionOffset;
        public float MaxDistance = 70;
        public Vector2 Offset;

        public float Interpolation;
        public LayerMask BlockLayers;

        private Vector2 desiredPosition;
        private RectTransform rectTransform;
        private Vector3 targetPositionOffset;

        private Text text;

        [Header("Tweens")]
        public float ScaleInterpolation;

        private float time;
        private bool destroyed;

        protected virtual void Awake()
        {
            rectTransform = GetComponent<RectTransform>();
            text = GetComponentInChildren<Text>();
        }

        void Start()
        {
        }

        /// <summary>
        /// Starts at zero scale so it grows in; the offset argument overrides TargetPositionOffset
        /// for this instance only.
        /// </summary>
        public void Initialize(Transform target, string line, Vector3? offset)
        {
            TargetTransform = target;
            desiredPosition = rectTransform.localPosition;
            text.text = line;
            time = 0;
            destroyed = false;
            rectTransform.localScale = Vector3.zero;
            targetPositionOffset = TargetPositionOffset;
            if (offset.HasValue)
            {
                targetPositionOffset = offset.Value;
            }

            // As last sibling it draws on top of earlier interface children.
            transform.SetAsLastSibling();
        }

        // Update is called once per frame
        void Update()
        {
            time += Time.deltaTime;

            if (TargetTransform)
            {
                // When the target is destroyed TargetPosition keeps its last value and the label
                // hides.
                TargetPosition = TargetTransform.position + targetPositionOffset;
            }

            // Distance and direction are taken from this frame's TargetPosition.
            var direction = TargetPosition - CrossingCamera.Instance.transform.position;
            var distance = direction.magnitude;
            direction.Normalize();

            Vector2? screenPosition = EffectInterface.Instance.WorldToInterfacePosition(TargetPosition);
            if (screenPosition.HasValue)
            {
                desiredPosition = screenPosition.Value + Offset;
            }

            var show = false;
            var inLevel = StateManager.Instance.State == State.Level;
            if (!destroyed)
            {
                if (inLevel && TargetTransform && distance <= MaxDistance && screenPosition.HasValue)
                {
                    // Shown only if no BlockLayers collider lies between camera and target.
                    show = !Physics.Raycast(CrossingCamera.Instance.transform.position, direction, distance, BlockLayers);
                }
            }

            var desiredScale = show ? 1 : 0;

            // Scale uses unscaled time so it still animates when the time scale is zero; e.g.
            // ScaleInterpolation 10 at 0.016 s closes 16% of the gap per frame.
            rectTransform.localScale = Vector3.Lerp(rectTransform.localScale, Vector3.one*desiredScale, ScaleInterpolation * Time.unscaledDeltaTime);
            // sqrMagnitude of (s,s,s) is 3s^2, so this holds while each axis is above about 0.058;
            // below that the label snaps to its target position so it reappears in place.
            if (rectTransform.localScale.sqrMagnitude > 0.01f)
            {
                rectTransform.localPosition = Vector3.Lerp(rectTransform.localPosition, desiredPosition, Interpolation*Time.deltaTime);
            }
            else
            {
                rectTransform.localPosition = desiredPosition;
            }
        }

        public void SetLine(string line)
        {
            // An empty line leaves the current text unchanged.
            if (line.Length > 0)
            {
                text.text = line;
            }
        }

        public void Destroy()
        {
            destroyed = true;
            StartCoroutine(DestroyCoroutine());
        }

        private System.Collections.IEnumerator DestroyCoroutine()
        {
            // Waits for the scale, already shrinking because destroyed forces show off, to fall to
            // the same threshold Update uses.
            while (rectTransform.localScale.sqrMagnitude > 0.01f)
            {
                yield return new WaitForEndOfFrame();
            }
            Destroy(gameObject);
        }
    }
}
