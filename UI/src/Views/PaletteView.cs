/*
 * Represents one palette entry that can spawn a block: it holds an instruction definition, a
 * parameter definition or neither, and InstantiateView asks the ViewManager to begin dragging the
 * matching instruction, parameter or comment block. Sizing goes through the LayoutElement, using
 * the background sprite's aspect ratio. Show and Hide scale the entry in or out with a coroutine,
 * and the entry is destroyed after hiding.
 */
using Managers;
using Model;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Views
{
    public class PaletteView : MonoBehaviour
    {
        /// <summary>
        /// Fetched in Start, so InstantiateView needs Start to have run.
        /// </summary>
        private ViewManager viewManager;

        public Image BackgroundImage;
        public Image IconImage;
        public Text Text;
        public float ViewHeightInBottomBar = 90f;

        public InstructionTypeDefinition InstructionTypeDefinition { get; private set; }
        public ParameterTypeDefinition ParameterTypeDefinition { get; private set; }

        private bool animating;
        private bool shown;

        private void Start()
        {
            viewManager = AppManager.Instance.ViewManager;
        }

        /// <summary>
        /// Each overload clears the other definition, so at most one is set; with neither, the
        /// entry stands for the comment block.
        /// </summary>
        public void Initialize()
        {
            InstructionTypeDefinition = null;
            ParameterTypeDefinition = null;
        }

        public void Initialize(InstructionTypeDefinition instructionTypeDefinition)
        {
            InstructionTypeDefinition = instructionTypeDefinition;
            ParameterTypeDefinition = null;
        }

        public void Initialize(ParameterTypeDefinition parameterTypeDefinition)
        {
            InstructionTypeDefinition = null;
            ParameterTypeDefinition = parameterTypeDefinition;
        }

        public BlockView InstantiateView(Vector3 worldPosition, PointerEventData eventData)
        {
            if (InstructionTypeDefinition != null)
            {
                return viewManager.InitiateInstructionDrag(worldPosition, InstructionTypeDefinition.InstructionType, eventData);
            }
            if (ParameterTypeDefinition != null)
            {
                return viewManager.InitiateParameterDrag(worldPosition, ParameterTypeDefinition.ParameterType, eventData);
            }

            // If we don't have an instruction type or parameter type we are viewing the comment block
            return viewManager.InitiateCommentDrag(worldPosition, eventData);
        }

        public void SetSizes()
        {
            var parameterRectTransform = IconImage.GetComponent<RectTransform>();
            var paletteRectTransform = GetComponent<RectTransform>();
            parameterRectTransform.sizeDelta = paletteRectTransform.sizeDelta;
        }

        public void SetBackgroundSprite(Sprite sprite)
        {
            BackgroundImage.sprite = sprite;
            if (sprite)
            {
                var layoutElement = gameObject.GetComponent<LayoutElement>();
                layoutElement.minHeight = ViewHeightInBottomBar;

                if (ParameterTypeDefinition != null)
                {
                    // Parameter entries are square; others keep the sprite's aspect ratio, e.g. a
                    // 300×100 sprite at height 90 gives a minimum width of 270.
                    layoutElement.minWidth = layoutElement.minHeight;
                }
                else
                {
                    layoutElement.minWidth = BackgroundImage.sprite.rect.width / BackgroundImage.sprite.rect.height * layoutElement.minHeight;
                }

                layoutElement.preferredWidth = layoutElement.minHeight;
                layoutElement.preferredHeight = layoutElement.minHeight;
            }
        }

        public void SetIconSprite(Sprite sprite)
        {
            IconImage.sprite = sprite;
            // Hiding the Image on null keeps Unity from drawing a plain white rectangle.
            IconImage.enabled = sprite != null;
        }

        public void Show(float scalingSpeed)
        {
            if (!shown)
            {
                StartCoroutine(ShowHideAnimation(true, scalingSpeed));
            }
        }

        public void Hide(float scalingSpeed)
        {
            if (shown)
            {
                StartCoroutine(ShowHideAnimation(false, scalingSpeed));
            }
        }

        /// <summary>
        /// A request made while another animation runs is dropped, and because shown only changes
        /// at the end, Show or Hide called mid-animation does nothing. The scale snaps to the start
        /// value first, then SmoothDamp eases it toward the target each frame.
        /// </summary>
        private IEnumerator ShowHideAnimation(bool showing, float scalingSpeed)
        {
            if (animating)
            {
                yield break;
            }

            animating = true;

            var endScale = showing ? Vector3.one : Vector3.zero;
            transform.localScale = showing ? Vector3.zero : Vector3.one;
            var currentVelocity = Vector3.zero;

            // Unity's Vector3 equality is approximate, which is what lets the SmoothDamp loop end.
            while (transform.localScale != endScale)
            {
                transform.localScale = Vector3.SmoothDamp(transform.localScale, endScale, ref currentVelocity, scalingSpeed);
                yield return null;
            }

            animating = false;
            shown = showing;

            // A hidden entry is destroyed, so it can't be shown again.
            if (!showing)
            {
                Destroy(gameObject);
            }
        }
    }
}
