/*
 * Builds one input panel (adorner) per adorner type from prefabs, keeps them in a dictionary and
 * tracks at most one as the currently shown panel. Requests from parameter blocks are routed by
 * the parameter's instruction type to a panel, which becomes current and is shown for the
 * parameter's view. Assigning the current panel first asks the previous one to hide, and the old
 * one stays current if it refuses. Update closes the current panel when a touch or mouse release
 * lands outside it, ignoring the first few frames after it was shown.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using Views;
using Debug = UnityEngine.Debug;

namespace UI
{
    public class AdornerManager : BaseUIElement
    {
		/// <summary>
		/// Assigned in Start, so it is null until Start has run.
		/// </summary>
		public static AdornerManager Instance;

		public GameObject NumericalKeyboardPrefab;
        public GameObject PicturePalettePrefab;
        public GameObject AudioPreviewPrefab;
        public GameObject ColorPalettePrefab;
        public GameObject FormatAdornerPrefab;

        public AudioPreviewAdornerPanel AudioAdornerKeyboard;

        /// <summary>
        /// Filled by InitializeFromAwake; keyed lookups elsewhere throw KeyNotFoundException if
        /// they run before it.
        /// </summary>
        private Dictionary<AdornerType, InputPanel> adorners = new Dictionary<AdornerType, InputPanel>();

        private InputPanel currentlyShownPanel;
        private InputPanel CurrentlyShownPanel
        {
            get
            {
                return currentlyShownPanel;
            }
            set
            {
                // A different value, or null on either side, makes the old panel's HidePanel
                // decide. The field is replaced only if nothing was shown or HidePanel returned
                // true; the audio preview panel returns false while a recording dialog is open, so
                // it stays current. Assigning the same panel again never hides it.
                if (currentlyShownPanel == null || value == null || currentlyShownPanel != value)
                {
                    if (currentlyShownPanel == null
                        || currentlyShownPanel.HidePanel())
                    {
                        // only overwrite currentlyShownPanel when it wasn't hidden (i.e. if another panel is open) or if it was hidden properly
                        currentlyShownPanel = value;
                    }
                }
                else if (currentlyShownPanel != null && value != null && currentlyShownPanel == value)
                {
                    currentlyShownPanel = value;
                }
            }
        }

		public RectTransform FormatAdornerRectTransform
		{
			get
			{
				// Throws if InitializeFromAwake has not added the format adorner; callers get null
				// while it is hidden.
				var formatAdorner = adorners[AdornerType.Format];
				if (formatAdorner.Hidden) { return null; }
				return formatAdorner.GetComponent<RectTransform>();
			}
		}


		/// <summary>
		/// Deactivates each panel created in InitializeFromAwake; panels added after Start are not
		/// deactivated here.
		/// </summary>
		private void Start()
		{
			Instance = this;

            // set all keyboards to inactive
            foreach (var keyValue in adorners)
			{
				keyValue.Value.gameObject.SetActive(false);
			}
		}

        public override void InitializeFromAwake()
        {
            var numbericalKeyboard = InitializeElement(NumericalKeyboardPrefab);
            NumericalKeyboardPanel numKeyboard = numbericalKeyboard.GetComponent<NumericalKeyboardPanel>();
            // Dictionary.Add throws on a duplicate key, so InitializeFromAwake must run only once.
            adorners.Add(AdornerType.NumericalKeyboard, numKeyboard);

            var picturePalette = InitializeElement(PicturePalettePrefab);
            PictureAdornerPanel pictureKeyboard = picturePalette.GetComponent<PictureAdornerPanel>();

            // init picture palette sprites
            // we sort here because the Unity Editor export doesn't create consistently ordered lists of sprites 
            // when the data originates from different artists
            ApplicationSpriteManager.Instance.DisplayPaneSpriteManager.sprites
                .Sort((x,y) => { return x.name.PadLeft(2, '0').CompareTo(y.name.PadLeft(2, '0')); });

            // The list was sorted in place on the shared sprite manager, so Init and any other
            // reader see the same order. Zero padding makes "3" compare as "03", placing it before
            // "12".
            pictureKeyboard.Init(ApplicationSpriteManager.Instance.DisplayPaneSpriteManager.sprites);
            adorners.Add(AdornerType.Picture, pictureKeyboard);

            var audioPreview = InitializeElement(AudioPreviewPrefab);
            AudioAdornerKeyboard = audioPreview.GetComponent<AudioPreviewAdornerPanel>(); // AudioPreviewAdornerPanel is derived from PictureAdornerPanel

            // init AudioPreviewAdornerPanel sprites
            // we sort here because the Unity Editor export doesn't create consistently ordered lists of sprites 
            // when the data originates from different artists
            ApplicationSpriteManager.Instance.AudioPaneSpriteManager.sprites
                .Sort((x, y) => { return x.name.PadLeft(2, '0').CompareTo(y.name.PadLeft(2, '0')); });

            AudioAdornerKeyboard.Init(ApplicationSpriteManager.Instance.AudioPaneSpriteManager.sprites);
            adorners.Add(AdornerType.AudioPreview, AudioAdornerKeyboard);

            var colorPalette = InitializeElement(ColorPalettePrefab);
            ColorKeyboardPanel colorKeyboard = colorPalette.GetComponent<ColorKeyboardPanel>();
            colorKeyboard.Init();
            adorners.Add(AdornerType.Color, colorKeyboard);

            var formatAdorner = InitializeElement(FormatAdornerPrefab);
            FormatAdorner curFormatAdorner = formatAdorner.GetComponent<FormatAdorner>();
            curFormatAdorner.Init();
            adorners.Add(AdornerType.Format, curFormatAdorner);

        }

		// Picture Sorting with zero padding
		static int CompareSpriteWithZeroPadding(Sprite x, Sprite y)
		{
			// Same comparison as the sort lambdas: "7" against "12" compares "07" with "12", so 7
			// comes first; names of two or more characters are compared unchanged.
			return x.name.PadLeft(2, '0').CompareTo(y.name.PadLeft(2, '0'));
		}		


		public void ShowFormatAdorner(bool show)
        {

            // Setting CurrentlyShownPanel before ShowPanel lets the previously open panel hide
            // first; the format adorner gets no parameter view.
            if(show)
            {
                CurrentlyShownPanel = adorners[AdornerType.Format];
                adorners[AdornerType.Format].ShowPanel(null);

            }
            else
            {
                // Only clears when the format adorner is current, so hiding it never closes some
                // other open panel.
                if(CurrentlyShownPanel == adorners[AdornerType.Format])
                {
                    CurrentlyShownPanel = null;
                }
            }
            
        }   

        public void ShowAdornerBasedOnParameter(BaseEventData eventData, Model.Parameter parameterModel)
        {
            // Non-pointer events give null and fall through to the error log.
            PointerEventData ped = eventData as PointerEventData;

            // Releases that end a drag are skipped, so dragging a block does not open a panel.
            if (ped != null && !ped.dragging)
            {
                // pointer up, ignoring blocks when pressing mouse
                // by looking at parameters instruction
                if (parameterModel.Instruction != null)
                {
                    Model.InstructionType instructionType = parameterModel.Instruction.InstructionTypeDefinition.InstructionType;
                    // Light opens the color panel, PlaySound the audio preview, DisplayBackground
                    // the picture palette; every other type, and parameters with no instruction,
                    // get the numerical keyboard.
                    switch (instructionType)
                    {
                        case Model.InstructionType.Light:
                            ShowPanelOfType(AdornerType.Color, parameterModel);
                            break;
                        case Model.InstructionType.PlaySound:
                            ShowPanelOfType(AdornerType.AudioPreview, parameterModel);
                            break;
                        case Model.InstructionType.DisplayBackground:
                            ShowPanelOfType(AdornerType.Picture, parameterModel);
                            break;
                        default:
                            ShowPanelOfType(AdornerType.NumericalKeyboard, parameterModel);
                            break;
                    }
                }
                else
                {
                    ShowPanelOfType(AdornerType.NumericalKeyboard, parameterModel);
                }
            }
            else
            {
                Debug.LogError("[AdornerManager] Shouldn't try to Show Adorner here");
            }
        }

        // depending on the passed type, send appropriate events 
        // and show selected content
        private void ShowPanelOfType(AdornerType type, Model.Parameter parameterModel)
        {
            // Order matters: assigning first hides the previous panel before the new one is shown
            // for the parameter's view.
            CurrentlyShownPanel = adorners[type];
            adorners[type].ShowPanel(parameterModel.View);
        }

        // hide adorners when a click outside an open adorner is done
        protected virtual void Update()
        {
            if (CurrentlyShownPanel && CurrentlyShownPanel.CloseOnMouseClickOutside)
            {
                // Grace window: a panel shown at frame 100 ignores input through frame 105 and
                // starts checking at frame 106.
                if (CurrentlyShownPanel.Hidden || CurrentlyShownPanel.LastShowRequestFrameCount + 5 >= Time.frameCount)
                {
                    return; // do not listen for close events in the frame the adorner has been opened (which is a valid mouse up event)
                }
				var touchPhase = TouchPhase.Stationary;
				Vector2 touchPosition = Vector2.zero;
				// Touch input wins over the mouse and only the first touch is read. The mouse
				// branch runs only on the release frame, so its phase is always Ended.
				if (Input.touchCount > 0)
				{
					Touch t = Input.GetTouch(0);
					touchPhase = t.phase;
					touchPosition = t.position;
				}
				else if (Input.mousePresent && Input.GetMouseButtonUp(0))
				{
                    touchPhase = Input.GetMouseButtonUp(0) ? TouchPhase.Ended : TouchPhase.Moved;
                    touchPosition = Input.mousePosition;
                }
				// Compares the screen position against the panel; a release inside it keeps the
				// panel open.
				if (touchPhase == TouchPhase.Ended && !CurrentlyShownPanel.ContainsPoint(touchPosition))
				{
					HideOnBlockDrag();
				}
            }
        }

        /// <summary>
        /// Clearing the current panel goes through the setter, so a panel whose HidePanel returns
        /// false stays open and current.
        /// </summary>
        public void HideOnBlockDrag()
        {
            if (!CurrentlyShownPanel) { return; }
            CurrentlyShownPanel = null;
        }
    }
}
