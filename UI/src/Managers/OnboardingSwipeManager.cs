/*
 * Turns a horizontal swipe into a page change on OnboardingManager. Begin drag stores the starting
 * x. End drag selects the next or previous page when the pointer has moved more than 250 units,
 * with the direction inverted for right-to-left languages, and then reselects the current page
 * either way.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Utils;

namespace Managers
{
    public class OnboardingSwipeManager : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler
    {
        public OnboardingManager OnboardingManager;

        private float initialDragPosition;
        
        public void OnBeginDrag(PointerEventData eventData)
        {
            this.initialDragPosition = eventData.position.x;
        }
        
        /// <summary>
        /// Empty, but Unity's event system sends begin and end drag events only to an object that
        /// implements IDragHandler.
        /// </summary>
        public void OnDrag(PointerEventData eventData)
        {
        }

        public void OnEndDrag(PointerEventData eventData)
        { 
            // A positive value means the pointer moved left: starting at 800 and ending at 500
            // gives 300, which is past the threshold and selects the next page in a left-to-right
            // language.
            float dragDirectionX = this.initialDragPosition - eventData.position.x;

            // RTL language
            if (!LanguageManager.Instance.SelectedLanguage.LeftToRightAsDefault)
            {
                // Invert drag direction
                dragDirectionX = dragDirectionX * -1;
            }
            
            if (Mathf.Abs(this.initialDragPosition - eventData.position.x) > 250)
            {
                // Swipe Statement 

                if (dragDirectionX > 0)
                {
                    this.OnboardingManager.SelectPage(this.OnboardingManager.SelectedPageIndex + 1);

                } else {
                    this.OnboardingManager.SelectPage(this.OnboardingManager.SelectedPageIndex - 1);
                }
            } 

            // Reset scroll position
            this.OnboardingManager.SelectPage(this.OnboardingManager.SelectedPageIndex);
        }
        
        
    }
}
