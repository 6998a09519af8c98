/*
 * Scroll view for a palette that turns a drag leaving it into a new view. While the pointer stays
 * inside, it scrolls normally. Once the pointer leaves both this rect and PanelContainer with a
 * palette view selected, that view is instantiated at the pointer's world position. Drag events
 * arriving after OnEndDrag are dropped until the next OnBeginDrag.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Utils;

namespace UI
{
    public class CustomScrollRect : ScrollRect
    {
        public Views.PaletteView SelectedPaletteView { get; set; }
        public bool InstantiatedView { get; set; }
        private RectTransform rectTransform;
        private bool ignoreNextDrag;

        protected override void Awake()
        {
            base.Awake();
            rectTransform = transform as RectTransform;
        }

        public override void OnBeginDrag(PointerEventData eventData)
        {
            ignoreNextDrag = false;
            base.OnBeginDrag(eventData);
        }

        public override void OnEndDrag(PointerEventData eventData)
        {
            base.OnEndDrag(eventData);
            ignoreNextDrag = true;
        }

        public override void OnDrag(PointerEventData eventData)
        {
            if (ignoreNextDrag)
            {
                return;
            }

            // Once a view has been instantiated, the list stops scrolling for as long as
            // InstantiatedView stays true.
            if (!InstantiatedView)
            {
                base.OnDrag(eventData);
            }

            Vector3 currentInput = PositionHelper.GetTouchPosition();
            if (SelectedPaletteView != null && RectTransformUtility.RectangleContainsScreenPoint(rectTransform, new Vector2(currentInput.x, currentInput.y), Camera.main) == false
                && PanelContainer.Instance.ContainsPoint(new Vector2(currentInput.x, currentInput.y)) == false)
            {
                currentInput = Camera.main.ScreenToWorldPoint(currentInput);
                SelectedPaletteView.InstantiateView(currentInput, eventData);
                SelectedPaletteView = null;
                InstantiatedView = true;
                // Clearing SelectedPaletteView above makes the check fail for the rest of the
                // drag, so one drag creates one view; the pointer-up is then sent to this object.
                ExecuteEvents.Execute(gameObject, eventData, ExecuteEvents.pointerUpHandler);
			}
        }
    }
}
