// Stand-in for Unity's Transform and RectTransform: a hierarchy of local position, rotation and scale
// with world values computed through the parents, siblings, Find and the RectTransform anchor maths.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentValue;
        internal readonly List<Transform> children = new List<Transform>();
        private Vector3 localPositionValue = Vector3.zero;
        private Quaternion localRotationValue = Quaternion.identity;
        private Vector3 localScaleValue = Vector3.one;

        internal void TakeOver(Transform old)
        {
            localPositionValue = old.localPositionValue;
            localRotationValue = old.localRotationValue;
            localScaleValue = old.localScaleValue;
            parentValue = old.parentValue;
            if (parentValue != null)
            {
                parentValue.children[parentValue.children.IndexOf(old)] = this;
            }
            children.AddRange(old.children);
            foreach (Transform c in children)
            {
                c.parentValue = this;
            }
        }

        public Vector3 localPosition
        {
            get { return localPositionValue; }
            set { localPositionValue = value; }
        }

        public Quaternion localRotation
        {
            get { return localRotationValue; }
            set { localRotationValue = value; }
        }

        public Vector3 localScale
        {
            get { return localScaleValue; }
            set { localScaleValue = value; }
        }

        public Vector3 localEulerAngles
        {
            get { return localRotationValue.eulerAngles; }
            set { localRotationValue = Quaternion.Euler(value); }
        }

        public Vector3 position
        {
            get { return parentValue == null ? localPositionValue : parentValue.TransformPoint(localPositionValue); }
            set { localPositionValue = parentValue == null ? value : parentValue.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentValue == null ? localRotationValue : parentValue.rotation * localRotationValue; }
            set { localRotationValue = parentValue == null ? value : Quaternion.Inverse(parentValue.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 lossyScale
        {
            get { return parentValue == null ? localScaleValue : Vector3.Scale(parentValue.lossyScale, localScaleValue); }
        }

        public Vector3 forward
        {
            get { return rotation * Vector3.forward; }
            set { rotation = Quaternion.LookRotation(value); }
        }

        public Vector3 right
        {
            get { return rotation * Vector3.right; }
            set { rotation = Quaternion.FromToRotation(Vector3.right, value); }
        }

        public Vector3 up
        {
            get { return rotation * Vector3.up; }
            set { rotation = Quaternion.FromToRotation(Vector3.up, value); }
        }

        public Transform parent
        {
            get { return parentValue; }
            set { SetParent(value, true); }
        }

        public Transform root
        {
            get { return parentValue == null ? this : parentValue.root; }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public IEnumerator GetEnumerator()
        {
            return new List<Transform>(children).GetEnumerator();
        }

        public void SetParent(Transform p)
        {
            SetParent(p, true);
        }

        /// <summary>Moves the object under p, keeping its world pose when worldPositionStays.</summary>
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == parentValue)
            {
                return;
            }
            Vector3 pos = position;
            Quaternion rot = rotation;
            Vector3 scale = lossyScale;
            bool was = gameObject.activeInHierarchy;
            if (parentValue != null)
            {
                parentValue.children.Remove(this);
            }
            parentValue = p;
            if (p != null)
            {
                p.children.Add(this);
            }
            else
            {
                gameObject.MoveToScene(SceneManagement.SceneManager.TargetScene);
            }
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            EngineLoop.HierarchyActivationChanged(gameObject, was);
        }

        private static float Div(float a, float b)
        {
            return b == 0f ? a : a / b;
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 local = localPositionValue + localRotationValue * Vector3.Scale(localScaleValue, p);
            return parentValue == null ? local : parentValue.TransformPoint(local);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 inParent = parentValue == null ? p : parentValue.InverseTransformPoint(p);
            Vector3 v = Quaternion.Inverse(localRotationValue) * (inParent - localPositionValue);
            return new Vector3(Div(v.x, localScaleValue.x), Div(v.y, localScaleValue.y), Div(v.z, localScaleValue.z));
        }

        public Vector3 TransformDirection(Vector3 d)
        {
            return rotation * d;
        }

        public Vector3 InverseTransformDirection(Vector3 d)
        {
            return Quaternion.Inverse(rotation) * d;
        }

        /// <summary>Turns about the axis in local space.</summary>
        public void Rotate(Vector3 axis, float angle)
        {
            localRotationValue = localRotationValue * Quaternion.AngleAxis(angle, axis);
        }

        /// <summary>Finds a child by name, or by a path of names separated by '/'.</summary>
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                t = t.children.Find(c => c.name == part);
                if (t == null)
                {
                    return null;
                }
            }
            return t;
        }

        public int GetSiblingIndex()
        {
            // A root always reports 0 here; Unity gives its index among the scene's root objects.
            return parentValue == null ? 0 : parentValue.children.IndexOf(this);
        }

        public void SetSiblingIndex(int index)
        {
            // Roots are not reordered by this stub, whereas Unity changes their order within the
            // scene.
            if (parentValue == null)
            {
                return;
            }
            List<Transform> list = parentValue.children;
            list.Remove(this);
            list.Insert(Mathf.Clamp(index, 0, list.Count), this);
        }

        public void SetAsFirstSibling()
        {
            SetSiblingIndex(0);
        }

        public void SetAsLastSibling()
        {
            SetSiblingIndex(int.MaxValue);
        }
    }

    /// <summary>
    /// A Transform with a rectangle: anchors in the parent's rectangle, a pivot and a size.
    /// anchoredPosition is the pivot's offset from the anchors' reference point.
    /// </summary>
    public class RectTransform : Transform
    {
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta = new Vector2(100f, 100f);

        private Rect ParentRect
        {
            get
            {
                RectTransform p = parent as RectTransform;
                return p == null ? new Rect(0f, 0f, 0f, 0f) : p.rect;
            }
        }

        private Vector2 AnchorReference
        {
            get
            {
                Rect pr = ParentRect;
                Vector2 min = new Vector2(pr.xMin + pr.width * anchorMin.x, pr.yMin + pr.height * anchorMin.y);
                Vector2 max = new Vector2(pr.xMin + pr.width * anchorMax.x, pr.yMin + pr.height * anchorMax.y);
                return new Vector2(Mathf.Lerp(min.x, max.x, pivot.x), Mathf.Lerp(min.y, max.y, pivot.y));
            }
        }

        public Vector2 anchoredPosition
        {
            get
            {
                Vector3 lp = localPosition;
                return new Vector2(lp.x, lp.y) - AnchorReference;
            }
            set
            {
                Vector2 r = AnchorReference + value;
                localPosition = new Vector3(r.x, r.y, localPosition.z);
            }
        }

        /// <summary>The rectangle in local space, around the pivot.</summary>
        public Rect rect
        {
            get
            {
                Rect pr = ParentRect;
                Vector2 size = new Vector2(pr.width * (anchorMax.x - anchorMin.x) + sizeDelta.x,
                    pr.height * (anchorMax.y - anchorMin.y) + sizeDelta.y);
                return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            Rect pr = ParentRect;
            if (axis == Axis.Horizontal)
            {
                sizeDelta = new Vector2(size - pr.width * (anchorMax.x - anchorMin.x), sizeDelta.y);
            }
            else
            {
                sizeDelta = new Vector2(sizeDelta.x, size - pr.height * (anchorMax.y - anchorMin.y));
            }
        }

        public enum Axis
        {
            Horizontal,
            Vertical
        }
    }
}
