/*
 * Base for screen-space arrows that point from an Origin transform toward a world target chosen by
 * a subclass. Every Update asks FindTarget for the target and places the arrow on Parent at a
 * point a fixed distance along the origin-to-target line. It then rotates the arrow along that
 * direction on screen and fades all child CanvasRenderers in or out. Initialize must run before
 * Update, since it caches the RectTransform and Canvas used there.
 */
using System.Collections.Generic;
using FullInspector;
using UnityEngine;
using UnityEngine.UI;

namespace Crossing.Interface.Navigation
{
    public abstract class NavigationArrow : MonoBehaviour
    {
        [Header("Setup")]
        public Vector3? Target;
        public Transform Origin;
        public float OriginDistance;

        [Header("Debug")]
        public RectTransform Parent;
        
        private Vector3 desiredPosition;
        private float alpha;
        private RectTransform rectTransform;
        private Canvas canvas;
        
        /// <summary>
        /// Collected once in Awake, so renderers added later are not faded.
        /// </summary>
        private List<CanvasRenderer> renderers = new List<CanvasRenderer>();
        
        protected abstract Vector3? FindTarget();
        
        protected void Awake()
        {
            renderers.AddRange(GetComponentsInChildren<CanvasRenderer>());
        }

        /// <summary>
        /// Enabling or disabling reapplies the current alpha, so the renderers match the fade
        /// state.
        /// </summary>
        private void OnEnable()
        {
            renderers.ForEach(r => r.SetAlpha(alpha));
        }
        
        private void OnDisable()
        {
            renderers.ForEach(r => r.SetAlpha(alpha));
        }

        public virtual void Initialize()
        {
            rectTransform = GetComponent<RectTransform>();
            canvas = GetComponentInParent<Canvas>();
            renderers.ForEach(r => r.SetAlpha(alpha));
            
            if (!Parent)
            {
                Parent = rectTransform.parent.GetComponent<RectTransform>();
            }
        }

        protected virtual void Update()
        {
            Target = FindTarget();
            
            var targetOnScreen = false;
            var originOnScreen = false;
            
            if (Origin && Target != null)
            {
                var distance = Vector3.Distance(Target.Value, Origin.position);
                
                // The point is clamped to the target when the target is closer, e.g. with
                // OriginDistance 10 a target 4 away is used as is, while one 30 away gives a point
                // 10 units along.
                var newTargetPosition = Origin.position + (Target.Value - Origin.position).normalized * Mathf.Min(OriginDistance, distance);
                var newScreenPosition = RectTransformUtility.WorldToScreenPoint(canvas.worldCamera, newTargetPosition);

                Vector2 localPosition;
                // If the conversion fails, desiredPosition keeps its previous value and the arrow
                // fades out.
                if (RectTransformUtility.ScreenPointToLocalPointInRectangle(Parent, newScreenPosition, canvas.worldCamera, out localPosition))
                {
                    targetOnScreen = true;
                    desiredPosition = localPosition;
                }
                
                var originScreenPosition = RectTransformUtility.WorldToScreenPoint(canvas.worldCamera, Origin.position);
                    
                Vector2 originLocalPosition;
                if (RectTransformUtility.ScreenPointToLocalPointInRectangle(Parent, originScreenPosition, canvas.worldCamera, out originLocalPosition))
                {
                    originOnScreen = true;

                    // Rotation uses screen coordinates, so the arrow matches the on-screen
                    // direction rather than the world one.
                    var angle = Mathf.Atan2(newScreenPosition.y - originScreenPosition.y, newScreenPosition.x - originScreenPosition.x);
                    rectTransform.localRotation = Quaternion.AngleAxis(angle * Mathf.Rad2Deg, Vector3.forward);
                }
            }
            
            if (rectTransform)
            {
                rectTransform.localPosition = Vector3.Lerp(rectTransform.localPosition, desiredPosition, 10 * Time.deltaTime);
            }

            // Alpha moves toward 1 only while both origin and target convert into Parent, and
            // toward 0 otherwise, including when FindTarget returns null.
            var valid = targetOnScreen && Origin && originOnScreen;
            alpha = Mathf.Lerp(alpha, valid ? 1 : 0, 5 * Time.deltaTime);
            
            renderers.ForEach(r => r.SetAlpha(alpha));
        }
    }
}
