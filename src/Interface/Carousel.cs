/*
 * Scales the children of a ScrollRect by how near they are to the carousel's centre and draws the
 * nearest one above the rest. Populate caches the children, giving each its own Canvas and
 * GraphicRaycaster; Update rebuilds that cache whenever a child is gone or the count changes, then
 * rescales and re-sorts every frame.
 */
using FullInspector;
using UnityEngine;
using UnityEngine.UI;

namespace Crossing.Interface
{
    [RequireComponent(typeof(ScrollRect))]
    public class Carousel : BaseBehavior
    {
        public float MaxDistance;
        public float MaxScale;

        private ScrollRect scrollRect;
        private RectTransform rectTransform;
        private Canvas canvas;
        RectTransform[] children = new RectTransform[0];
        Canvas[] childCanvases = new Canvas[0];

        void Start()
        {
            scrollRect = GetComponent<ScrollRect>();
            scrollRect.horizontalNormalizedPosition = 0f;
            rectTransform = GetComponent<RectTransform>();
            canvas = GetComponentInParent<Canvas>();
        }

        /// <summary>
        /// On the first OnEnable, which runs before Start, scrollRect is still unset so this
        /// returns; the first Update then repopulates through the count check.
        /// </summary>
        private void Populate()
        {
            if (!scrollRect || !scrollRect.content)
            {
                return;
            }
            // Populate
            children = new RectTransform[scrollRect.content.childCount];
            childCanvases = new Canvas[scrollRect.content.childCount];
            for (int i = 0; i < scrollRect.content.childCount; i++)
            {
                children[i] = scrollRect.content.GetChild(i) as RectTransform;
                var childCanvas = children[i].GetComponent<Canvas>();
                if (!childCanvas)
                {
                    childCanvas = children[i].gameObject.AddComponent<Canvas>();
                }
                // A nested Canvas needs its own GraphicRaycaster for its elements to keep
                // receiving clicks.
                var raycaster = children[i].GetComponent<GraphicRaycaster>();
                if (!raycaster)
                {
                    raycaster = children[i].gameObject.AddComponent<GraphicRaycaster>();
                }
                childCanvases[i] = childCanvas;
            }
        }

        // Update is called once per frame
        void Update()
        {
            for (int i = 0; i < children.Length; i++)
            {
                if (!children[i])
                {
                    Populate();
                    return;
                }
            }

            // Repopulating skips the rest of this frame, so the arrays and the content always
            // match before they are used.
            if (children.Length != scrollRect.content.childCount)
            {
                Populate();
                return;
            }

            if (children.Length == 0)
            {
                return;
            }

            var center = rectTransform.position;
            var closestIndex = 0;
            var closestDistanceSq = (children[0].transform.position - center).sqrMagnitude;

            for (int i = 0; i < children.Length; i++)
            {
                var child = children[i];
                var distanceSq = (child.position - center).sqrMagnitude;
                // Squared distance divided by MaxDistance, with Lerp clamping it to [0,1]:
                // MaxScale 1.5, MaxDistance 100 and distanceSq 25 give f 0.25 and scale 1.375; at
                // f 1 or more the scale is 1.
                var f = distanceSq/MaxDistance;
                var scale = Mathf.Lerp(MaxScale, 1, f);
                child.localScale = Vector3.one*scale;

                if (distanceSq < closestDistanceSq)
                {
                    closestIndex = i;
                    closestDistanceSq = distanceSq;
                }
            }

            for (int i = 0; i < children.Length; i++)
            {
                // Only the closest child overrides sorting, one above the parent canvas on its
                // layer; the rest draw with their parent's order.
                childCanvases[i].overrideSorting = closestIndex == i;
                if (closestIndex == i)
                {
                    childCanvases[i].sortingLayerID = canvas.sortingLayerID;
                    childCanvases[i].sortingOrder = canvas.sortingOrder + 1;
                }
            }
        }

        private void OnEnable()
        {
            Populate();
        }
    }
}
