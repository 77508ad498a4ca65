// Stand-in for UnityEngine.Transform and RectTransform: the hierarchy, local scale and rotation,
// and the rect maths of Unity's UI (anchors, pivot, anchoredPosition, sizeDelta, offsets, the
// parent's rect, a root Canvas filling the screen), with points in screen space.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public virtual Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;
        public Quaternion localRotation { get; set; } = Quaternion.identity;

        /// <summary>
        /// This property can only be set here, while Unity's localEulerAngles can also be read.
        /// </summary>
        public Vector3 localEulerAngles
        {
            set => localRotation = Quaternion.Euler(value);
        }

        public Transform parent
        {
            get => parentTransform;
            set => SetParent(value);
        }

        public Vector3 position
        {
            get => TransformPoint(Vector3.zero);
            set
            {
                localPosition = parent != null ? parent.InverseTransformPoint(value) : value;
            }
        }

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public void SetParent(Transform p, bool worldPositionStays = true)
        {
            var world = position;
            bool wasActive = gameObject.activeInHierarchy;
            parentTransform?.children.Remove(this);
            parentTransform = p;
            p?.children.Add(this);
            if (worldPositionStays) position = world;
            if (wasActive != gameObject.activeInHierarchy) Engine.Propagate(gameObject, !wasActive);
        }

        public Transform Find(string path)
        {
            Transform t = this;
            foreach (var part in path.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c.gameObject.name == part);
                if (t == null) return null;
            }
            return t;
        }

        public void SetSiblingIndex(int index)
        {
            // On a transform with no parent this does nothing, while Unity reorders it among the
            // scene's root objects.
            if (parent == null) return;
            parent.children.Remove(this);
            parent.children.Insert(Mathf.Clamp(index, 0, parent.children.Count), this);
        }

        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

        /// <summary>A point of this transform's space in its parent's space.</summary>
        internal virtual Vector3 ParentPoint(Vector3 p) => localPosition + localRotation * Vector3.Scale(localScale, p);

        public Vector3 TransformPoint(Vector3 p)
        {
            var inParent = ParentPoint(p);
            return parent != null && !IsRootCanvas() ? parent.TransformPoint(inParent) : inParent;
        }

        public Vector3 InverseTransformPoint(Vector3 world)
        {
            var inParent = parent != null && !IsRootCanvas() ? parent.InverseTransformPoint(world) : world;
            var origin = ParentPoint(Vector3.zero);
            var p = Quaternion.Inverse(localRotation) * (inParent - origin);
            return new Vector3(p.x / localScale.x, p.y / localScale.y, localScale.z != 0 ? p.z / localScale.z : 0);
        }

        internal bool IsRootCanvas() => this is RectTransform && gameObject.GetComponent<Canvas>() != null;
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 anchorMin { get; set; } = new Vector2(.5f, .5f);
        public Vector2 anchorMax { get; set; } = new Vector2(.5f, .5f);
        public Vector2 pivot { get; set; } = new Vector2(.5f, .5f);
        public Vector2 anchoredPosition { get; set; }
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
        float z;

        /// <summary>The parent's rect, in the parent's space; a root Canvas's is the screen.</summary>
        Rect ParentRect => IsRootCanvas() ? new Rect(0, 0, Screen.width, Screen.height)
            : parent is RectTransform p ? p.rect : new Rect(0, 0, 0, 0);

        public Rect rect
        {
            get
            {
                var size = IsRootCanvas() ? new Vector2(Screen.width, Screen.height)
                    : Vector2.Scale(ParentRect.size, anchorMax - anchorMin) + sizeDelta;
                return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
            }
        }

        public override Vector3 localPosition
        {
            get
            {
                if (IsRootCanvas()) return new Vector3(Screen.width * pivot.x, Screen.height * pivot.y, z);
                var pr = ParentRect;
                var anchor = new Vector2(Mathf.Lerp(anchorMin.x, anchorMax.x, pivot.x), Mathf.Lerp(anchorMin.y, anchorMax.y, pivot.y));
                return new Vector3(pr.x + pr.width * anchor.x + anchoredPosition.x, pr.y + pr.height * anchor.y + anchoredPosition.y, z);
            }
            set
            {
                var now = localPosition;
                anchoredPosition += new Vector2(value.x - now.x, value.y - now.y);
                z = value.z;
            }
        }

        public Vector2 offsetMin
        {
            get => anchoredPosition - Vector2.Scale(sizeDelta, pivot);
            set
            {
                var change = value - offsetMin;
                sizeDelta -= change;
                anchoredPosition += Vector2.Scale(change, Vector2.one - pivot);
            }
        }

        public Vector2 offsetMax
        {
            get => anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot);
            set
            {
                var change = value - offsetMax;
                sizeDelta += change;
                anchoredPosition += Vector2.Scale(change, pivot);
            }
        }

        /// <summary>Bottom-left, top-left, top-right, bottom-right, in screen space.</summary>
        public void GetWorldCorners(Vector3[] corners)
        {
            var r = rect;
            corners[0] = TransformPoint(new Vector3(r.xMin, r.yMin));
            corners[1] = TransformPoint(new Vector3(r.xMin, r.yMax));
            corners[2] = TransformPoint(new Vector3(r.xMax, r.yMax));
            corners[3] = TransformPoint(new Vector3(r.xMax, r.yMin));
        }
    }

    public static class RectTransformUtility
    {
        /// <summary>
        /// The camera argument is ignored, and both checks always use the plain inverse transform.
        /// This one always returns true, while Unity uses the camera for camera-space and
        /// world-space canvases and returns false when the point misses the rect's plane.
        /// </summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = rect.InverseTransformPoint(screenPoint);
            return true;
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam = null)
        {
            return rect.rect.Contains(rect.InverseTransformPoint(screenPoint));
        }
    }

    public class Camera : Behaviour { }
}
