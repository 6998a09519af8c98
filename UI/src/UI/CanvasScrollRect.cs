/*
 * Pans a scroll view's content itself instead of through ScrollRect's drag logic, and reports drag
 * start and end through IsDragging and the two callbacks. Start caches how many canvas units one
 * screen pixel spans, and OnDrag uses those ratios for two-finger touch. In the editor and on the
 * listed desktop platforms, the raw pointer delta is added instead. Nothing pans while ViewManager
 * lists any dragged views.
 */
using Managers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Utils;

namespace UI
{
    public class CanvasScrollRect : ScrollRect
    {
        public bool IsDragging;
        public System.Action OnDragBegin;
        public System.Action OnDragEnd;

        public RectTransform canvas;
        private float xMeterPerPixel;
        private float yMeterPerPixel;

        protected override void Start()
        {
            base.Start();

            // Assumes the parent holds a RectTransform; a canvas 1080 units wide on a
            // 2160-pixel-wide screen gives 0.5 units per pixel.
            canvas = transform.parent.GetComponent<RectTransform>();
            xMeterPerPixel = canvas.sizeDelta.x / Screen.width;
            yMeterPerPixel = canvas.sizeDelta.y / Screen.height;
        }

        public override void OnBeginDrag(PointerEventData eventData)
        {
            IsDragging = true;

            if (OnDragBegin != null)
            {
                OnDragBegin();
            }
        }

        public override void OnEndDrag(PointerEventData eventData)
        {
            IsDragging = false;

            base.OnEndDrag(eventData);

            if (OnDragEnd != null)
            {
                OnDragEnd();
            }
        }

        public override void OnDrag(PointerEventData eventData)
        {
            if(Input.touchCount == 2 || Application.isEditor || PlatformDefines.IsStandaloneOSXApp() || PlatformDefines.IsChromeApp() || PlatformDefines.IsWindows10DesktopApp())
            {
                if (ViewManager.CurrentlyDraggedViews.Count == 0)
                {
                    if (Application.isEditor || PlatformDefines.IsStandaloneOSXApp() || PlatformDefines.IsChromeApp() || PlatformDefines.IsWindows10DesktopApp())
                    {
                        this.content.anchoredPosition += eventData.delta;
                        return;
                    }

                    // Divides the delta by the touch count, then scales it: 40 pixels over 2
                    // touches at 0.5 units per pixel gives 10 units, turned into content space by
                    // InverseTransformDirection.
                    Vector2 singleTouchDelta = eventData.delta / Input.touchCount;
                    Vector3 delta = content.InverseTransformDirection(new Vector3(singleTouchDelta.x * xMeterPerPixel, singleTouchDelta.y * yMeterPerPixel, 0f));
                    this.content.anchoredPosition += new Vector2(delta.x, delta.y);
                }
            }
        }
    }
}
