// Stand-in for the Unity engine API: UnityEngine.UI layout. Each frame after LateUpdate a root canvas
// takes the screen's size (scaled onto its camera's view when it has one, as a Screen Space - Camera
// canvas), and horizontal and vertical layout groups place their active children in a row or column
// (a LayoutElement's larger of min and preferred size, else the child's own size). The other layout
// components are settings only.
using System;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [Serializable]
    public class RectOffset
    {
        public int left;
        public int right;
        public int top;
        public int bottom;
    }

    public class LayoutElement : UIBehaviour
    {
        public float minWidth { get; set; } = -1f;
        public float minHeight { get; set; } = -1f;
        public float preferredWidth { get; set; } = -1f;
        public float preferredHeight { get; set; } = -1f;
    }

    public abstract class LayoutGroup : UIBehaviour
    {
        [SerializeField] protected RectOffset m_Padding = new RectOffset();

        public RectOffset padding => m_Padding;
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public float spacing { get; set; }

        internal abstract bool Vertical { get; }

        // Rows run left to right, columns top to bottom, each child centred across the line.
        internal void Arrange()
        {
            if (!(transform is RectTransform group))
                return;
            Rect area = group.rect;
            // The run always starts at the top or left padding edge, and the right and bottom
            // padding are never used. In Unity, the group's child alignment and all four paddings
            // decide where the whole run sits.
            float at = Vertical ? area.yMax - padding.top : area.xMin + padding.left;
            foreach (Transform t in group)
            {
                if (!(t is RectTransform child) || !child.gameObject.activeSelf)
                    continue;
                LayoutElement element = child.GetComponent<LayoutElement>();
                Vector2 size = child.rect.size;
                if (element != null && Math.Max(element.minWidth, element.preferredWidth) >= 0f)
                    size.x = Math.Max(element.minWidth, element.preferredWidth);
                if (element != null && Math.Max(element.minHeight, element.preferredHeight) >= 0f)
                    size.y = Math.Max(element.minHeight, element.preferredHeight);
                child.anchorMin = child.anchorMax = new Vector2(0.5f, 0.5f);
                child.sizeDelta = size;
                Vector2 pivot = child.pivot;
                float z = child.localPosition.z;
                child.localPosition = Vertical
                    ? new Vector3(area.center.x + (pivot.x - 0.5f) * size.x, at - (1f - pivot.y) * size.y, z)
                    : new Vector3(at + pivot.x * size.x, area.center.y + (pivot.y - 0.5f) * size.y, z);
                at += (Vertical ? -size.y : size.x) + (Vertical ? -spacing : spacing);
            }
        }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        internal override bool Vertical => false;
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        internal override bool Vertical => true;
    }

    static class Layout
    {
        internal static void Rebuild()
        {
            foreach (Canvas canvas in Object.FindObjectsOfType<Canvas>())
                if (canvas.isActiveAndEnabled && canvas.transform.parent?.GetComponentInParent<Canvas>() == null)
                    Fit(canvas);
            foreach (HorizontalOrVerticalLayoutGroup group in Object.FindObjectsOfType<HorizontalOrVerticalLayoutGroup>())
                if (group.isActiveAndEnabled)
                    group.Arrange();
        }

        static void Fit(Canvas canvas)
        {
            if (!(canvas.transform is RectTransform rect))
                return;
            rect.sizeDelta = new Vector2(Screen.width, Screen.height);
            Camera camera = canvas.worldCamera;
            if (camera != null && camera.isActiveAndEnabled)
            {
                // Only orthographicSize is read, so a perspective camera is sized as if it were
                // orthographic. Unity fits a perspective camera's canvas to the view at
                // planeDistance.
                float unitsPerPixel = 2f * camera.orthographicSize / Screen.height;
                rect.localScale = new Vector3(unitsPerPixel, unitsPerPixel, unitsPerPixel);
                // The canvas is placed along world forward and keeps its own rotation. Unity
                // places it along the camera's own forward direction and turns it to face the
                // camera.
                rect.position = camera.transform.position + Vector3.forward * canvas.planeDistance;
            }
            else
            {
                rect.localScale = Vector3.one;
                rect.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
            }
        }
    }

    public class GridLayoutGroup : LayoutGroup
    {
        public enum Corner { UpperLeft, UpperRight, LowerLeft, LowerRight }

        public Vector2 cellSize { get; set; } = new Vector2(100f, 100f);
        public Vector2 spacing { get; set; }
        public Corner startCorner { get; set; }
    }

    public class AspectRatioFitter : UIBehaviour
    {
        public float aspectRatio { get; set; } = 1f;
    }

    public class CanvasScaler : UIBehaviour
    {
        public float referencePixelsPerUnit { get; set; } = 100f;
    }
}
