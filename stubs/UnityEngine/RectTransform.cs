// Stand-in for the Unity engine API: RectTransform (anchors, pivot, size, rect, corners) and RectTransformUtility.
using System;

namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        internal Vector2 anchorMinV = new Vector2(0.5f, 0.5f);
        internal Vector2 anchorMaxV = new Vector2(0.5f, 0.5f);
        internal Vector2 anchoredPos;
        internal Vector2 sizeDeltaV = new Vector2(100f, 100f);
        internal Vector2 pivotV = new Vector2(0.5f, 0.5f);

        public Vector2 anchorMin { get => anchorMinV; set => anchorMinV = value; }
        public Vector2 anchorMax { get => anchorMaxV; set => anchorMaxV = value; }
        public Vector2 anchoredPosition { get => anchoredPos; set => anchoredPos = value; }
        public Vector2 sizeDelta { get => sizeDeltaV; set => sizeDeltaV = value; }
        public Vector2 pivot { get => pivotV; set => pivotV = value; }

        public Vector3 anchoredPosition3D
        {
            get => new Vector3(anchoredPos.x, anchoredPos.y, localPos.z);
            set { anchoredPos = value; localPos.z = value.z; }
        }

        public Vector2 offsetMin
        {
            get => anchoredPos - Vector2.Scale(sizeDeltaV, pivotV);
            set
            {
                Vector2 offset = value - offsetMin;
                sizeDeltaV -= offset;
                anchoredPos += Vector2.Scale(offset, Vector2.one - pivotV);
            }
        }

        public Vector2 offsetMax
        {
            get => anchoredPos + Vector2.Scale(sizeDeltaV, Vector2.one - pivotV);
            set
            {
                Vector2 offset = value - offsetMax;
                sizeDeltaV += offset;
                anchoredPos += Vector2.Scale(offset, pivotV);
            }
        }

        Rect ParentRect => parentRef is RectTransform p ? p.rect : new Rect(0f, 0f, 0f, 0f);

        public Rect rect
        {
            get
            {
                Vector2 size = Vector2.Scale(ParentRect.size, anchorMaxV - anchorMinV) + sizeDeltaV;
                return new Rect(-pivotV.x * size.x, -pivotV.y * size.y, size.x, size.y);
            }
        }

        // The pivot's place in the parent: the anchor reference point plus anchoredPosition.
        Vector2 AnchorReference
        {
            get
            {
                Rect p = ParentRect;
                return p.position + Vector2.Scale(p.size, anchorMinV + Vector2.Scale(anchorMaxV - anchorMinV, pivotV));
            }
        }

        public override Vector3 localPosition
        {
            get { Vector2 a = AnchorReference + anchoredPos; return new Vector3(a.x, a.y, localPos.z); }
            set { anchoredPos = (Vector2)value - AnchorReference; localPos.z = value.z; }
        }

        public void GetWorldCorners(Vector3[] corners)
        {
            Rect r = rect;
            corners[0] = TransformPoint(new Vector3(r.xMin, r.yMin, 0f));
            corners[1] = TransformPoint(new Vector3(r.xMin, r.yMax, 0f));
            corners[2] = TransformPoint(new Vector3(r.xMax, r.yMax, 0f));
            corners[3] = TransformPoint(new Vector3(r.xMax, r.yMin, 0f));
        }
    }

    // Screen points map to world points through the camera; with no camera (an overlay canvas) they are the same.
    public static class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) => cam == null ? (Vector2)worldPoint : (Vector2)cam.WorldToScreenPoint(worldPoint);

        /// <summary>
        /// The screen point goes straight through the camera to a world point at the rect's z, and
        /// the result is always true. Unity instead casts a ray onto the rect's plane, taking its
        /// rotation into account, and returns false when the ray misses it.
        /// </summary>
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            Vector3 w = cam == null ? (Vector3)screenPoint : cam.ScreenToWorldPoint(screenPoint);
            worldPoint = new Vector3(w.x, w.y, rect.position.z);
            return true;
        }

        /// <summary>
        /// The result is always true here, even where Unity's ray would miss the rect's plane.
        /// </summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out Vector3 world);
            localPoint = rect.InverseTransformPoint(world);
            return true;
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out Vector2 local);
            return rect.rect.Contains(local);
        }
    }
}
