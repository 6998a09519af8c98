/*
 * A free-text comment block whose size comes from its own rect rather than a sprite, and which has
 * no ghost. A single tap enables and focuses the input field and shows the selection highlighter,
 * which LateUpdate keeps on the block while editing. Ending the edit hides it, disables the field
 * and hands focus back to the hardware keyboard manager. Each text update copies the raw value
 * into the field and a left-to-right compensated copy into the display Text.
 */
using UI;
using Managers;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Text = UnityEngine.UI.Text;

namespace Views
{
    public class CommentBlockView : BlockView
    {

        public Text Text;

        #region ArbitrarySizing

        /// <summary>
        /// The bounds are the rect itself, so SetBackgroundSize keeps the rect as it is.
        /// </summary>
        public override float OwnBounderySizeX { get { return BlockViewRectTransform.sizeDelta.x; } }
        public override float OwnBounderySizeY { get { return BlockViewRectTransform.sizeDelta.y; } }
        /// <summary>
        /// Total width is just the block's own visual width.
        /// </summary>
        public override float TotalVisualSizeX() { return OwnVisualSizeX; }
        #endregion

        /// <summary>
        /// Comments have no ghost representation.
        /// </summary>
        public override Ghosts.GhostView GetGhostRepresentation()
        {
            return null;
        }

        bool isEditingActive = false;

        protected override void LateUpdate()
        {
            base.LateUpdate();
            if (isEditingActive)
            {
                SelectionHighlighter.Instance.SetPosition(this);
            }
        }

        public void SetTextFromLoading(string value)
        {
            InputField.text = value;
            UpdateViewText(value);
			
        }

        /// <summary>
        /// Alternates on successive empty updates so the space-then-empty trick in UpdateViewText
        /// runs only every other time.
        /// </summary>
        bool resizingForEmptyString = false;
		
        public void OnChangeValue(string value)  //called on typing
        {
            UpdateViewText(value);
        }

        public void EndEdit(string value) //called on enter or when deselecting
        {
            SelectionHighlighter.Instance.Hide(this);
            isEditingActive = false;
            UpdateViewText(value);
            if (InputField)
            {
                InputField.enabled = false;
            }
            if (AppManager.Instance.BTKeyboardDetectionManager != null)
            {
                AppManager.Instance.BTKeyboardDetectionManager.BecomeFirstResponder(true);
            }
        }

        /// <summary>
        /// The field is enabled here and disabled again in EndEdit, so the comment is editable only
        /// between a tap and the end of the edit.
        /// </summary>
        public override void DidSingleTap(BaseEventData eventData)
        {
            isEditingActive = true;
            SelectionHighlighter.Instance.SetPosition(this);
            InputField.enabled = true;
            InputField.MoveTextEnd(false);
            InputField.ActivateInputField();
            StartCoroutine(WaitForKeyboardAndAnimateBlockIntoView());
        }

        /// <summary>
        /// The display Text gets the compensated, aligned string while the input field keeps the
        /// raw value. For an empty value the field is set to a space and back to empty, and the
        /// flag makes the next empty update skip that step.
        /// </summary>
        void UpdateViewText(string value)
        {
            LanguageManager.LocalizedString altered = LanguageManager.CompensateLeftToRight(value);
            LanguageManager.ConfigureTextAlignment(Text, altered);
            Text.text = altered.Value;
            InputField.text = value;

            if (string.IsNullOrEmpty(InputField.text))
            {
                if (!resizingForEmptyString)
                {
                    resizingForEmptyString = true;
                    InputField.text = " ";
                    InputField.text = "";
                }
                else
                {
                    resizingForEmptyString = false;
                }
            }
        }
    }
}
