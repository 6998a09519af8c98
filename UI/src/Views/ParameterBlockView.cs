/*
 * Shows one parameter block on the programming canvas and keeps it in step with its Parameter.
 * Initialize wires the view to the Parameter as its listener and builds a hidden hardware
 * addressing view, and the Did... callbacks then refresh text, port and mode icon. Taps are routed
 * by parameter type and instruction format to a mode toggle, the on-screen keyboard or an adorner,
 * while a long press reveals the addressing view. Attaching to and detaching from an instruction
 * moves both the block and its ghost between the instruction's attach point and the canvas
 * containers.
 */
using Model;
using System;
using System.Collections;
using Hardware;
using Managers;
using Messaging;
using UnityEngine;

namespace Views
{
	public class ParameterBlockView : BlockView, IParameterListener
	{
		/// <summary>
		/// Evaluated at progress 0 to 1 in ShrinkAndDestroy to give the block's uniform local scale
		/// while it disappears.
		/// </summary>
		public AnimationCurve DestroyAnimationSize = new AnimationCurve();

		public GameObject HardwareAddressingViewPrefab;
		public UnityEngine.UI.Text Text;
        public Transform HardwareAddressingTouchPoint;

        /// <summary>
        /// Fixed 5 pixels converted to canvas units, so the gap does not change with
        /// PixelMeasureFactor.
        /// </summary>
        public override float TopWhiteSpace
        {
            get { return 5f / PPUScale; }
        }

        public override float BottomWhitespace
        {
            get { return PixelMeasureFactor * 22f / PPUScale; }
        }

        public Parameter Parameter { get; private set; }
        HardwareAddressingView HardwareAddressingView { get; set; }

        /// <summary>
        /// The removal notification is sent before the port is cleared, so listeners still see the
        /// parameter with its port.
        /// </summary>
        public override void OnDestroy()
		{
			base.OnDestroy();

			NotificationCenter.Instance.OnParameterRemovedFromCanvas(new NotificationCenter.ParameterEventArgs(Parameter));

            // Clear port
            if (Parameter != null && Parameter.Port != null)
            {
                Parameter.Port = null;
            }
        }

        public override void PostFactoryInitialize()
        {
            base.PostFactoryInitialize();
        }

        /// <summary>
        /// Removes the left and right side colliders created by the base, so a parameter block has
        /// neither of these side colliders.
        /// </summary>
        protected override void ConfigureDynamicColliders()
        {
            base.ConfigureDynamicColliders();
            if (LeftCollider != null)
            {
                Destroy(LeftCollider.gameObject);
            }
            if (RightCollider != null)
            {
                Destroy(RightCollider.gameObject);
            }
        }

        /// <summary>
        /// Order matters: the base Initialize runs first, the added-to-canvas notice uses the
        /// argument before the Parameter property is set, and the listener is set before text and
        /// addressing view are built.
        /// </summary>
        public void Initialize(Parameter parameter)
        {
            Initialize();
            NotificationCenter.Instance.OnParameterAddedToCanvas(new NotificationCenter.ParameterEventArgs(parameter));

            Parameter = parameter;
			Parameter.ParameterListener = this;

			// Shows the stored value with truncation on.
			UpdateViewText(Parameter.Value, true);

            GameObject hardwareAddressingView = Instantiate(HardwareAddressingViewPrefab, transform.position, transform.rotation);
            // A characterLimit of zero on a Unity InputField means no limit on typed characters.
            UpdateInputFieldCharacterLimit();       // Update the Input Character Limit for the Input Fields
            if (hardwareAddressingView != null)
			{
                // The addressing view starts hidden; OnLongPress or a new port shows it.
                hardwareAddressingView.SetActive(false);

                HardwareAddressingView = hardwareAddressingView.GetComponent<HardwareAddressingView>();
				// Parented under the touch point at local zero so it sits on that point and moves
				// with the block.
				HardwareAddressingView.transform.SetParent(HardwareAddressingTouchPoint.transform);
				HardwareAddressingView.transform.localPosition = UnityEngine.Vector3.zero;

                // Connect
                HardwareAddressingView.Port = Parameter.Port;
                // The handler checks the sender, so only taps on this block's own addressing view
                // toggle the port.
                HardwareAddressingView.DidSingleTap += HardwareAddressingViewWasSingleTapped;
            }
			else
			{
				UnityEngine.Debug.LogError("Failed to instantiate HardwareAddressingView");
			}
		}

		/// <summary>
		/// Ends an edit: commits the value, shows the shortened text, hides the highlight and hands
		/// focus back so the device keyboard closes.
		/// </summary>
		public void OnInputTextEndEdit(string value)
		{
			SetParameterValue(value);
			UpdateViewText(value, true);

			SelectionHighlighter.Instance.Hide(this);

            // Need to refocus on the BTKeyboardDetectionManager to make the Phone/Tablet keyboard go away
            if (AppManager.Instance.BTKeyboardDetectionManager != null)
            {
                AppManager.Instance.BTKeyboardDetectionManager.BecomeFirstResponder(true);
            }
		}

        public void SetParameterValue(string value)
        {
            // The analytics call is passed as a deferred action to the logger instead of run
            // inline.
            AnalyticsLogger.Instance.AddAdobeLoggerAction(() => AnalyticsLogger.Instance.AdobeLogger.tracker.Programming.BlockParameterChange("TextInput", value));
            Parameter.Value = value;

            if (InputField)
            {
                // Disabling the field after a commit means the next tap reaches DidSingleTap, and
                // ShowKeyboard enables it again.
                InputField.enabled = false;
            }
        }

        /// <summary>
        /// A parameter keeps its initial width, whatever its content.
        /// </summary>
        public override float TotalVisualSizeX()
        {
            return OwnInitialVisualSizeX;
        }

        public override Views.Ghosts.GhostView GetGhostRepresentation()
        {
            return Ghost;
        }

        /// <summary>
        /// While typing, the full value is shown without truncation.
        /// </summary>
        public void OnChangeValue(string value)
        {
            UpdateViewText(value, false);
        }

        /// <summary>
        /// Clears the instruction's back-reference to this block, then moves the block to the
        /// canvas content and the ghost to the ghost container; SetParent with false keeps the
        /// ghost's local values rather than its world position.
        /// </summary>
        public void OnPreInstructionRemove()
        {
            if (Parameter.Instruction != null && Parameter.Instruction.View && Parameter.Instruction.View.InstructionView)
            {
                Parameter.Instruction.View.InstructionView.ParameterBlockView = null;
            }

            Parameter.View.SetParentTransform(ProgrammingCanvas.Instance.Content.transform);
            Ghost.transform.SetParent(ProgrammingCanvas.Instance.GhostContainer.transform, false);
        }

        /// <summary>
        /// Inverse of OnPreInstructionRemove: registers this block on the instruction view, parents
        /// it to the instruction's BottomAttachPoint, jumps to that point and puts the ghost under
        /// the instruction's ghost.
        /// </summary>
        public void OnPostInstructionAdded()
		{
			if (Parameter.Instruction.View && Parameter.Instruction.View.InstructionView)
			{
				Parameter.Instruction.View.InstructionView.ParameterBlockView = this;

				SetParentTransform(Parameter.Instruction.View.BottomAttachPoint);

				SetPositionInstantly(Parameter.Instruction.View.BottomAttachPoint.position);

				Ghost.transform.SetParent(Parameter.Instruction.View.InstructionView.GetGhostRepresentation().transform);
			}
		}

		public void OnDetachedAndDestroy()
		{
			StartCoroutine(ShrinkAndDestroy());
		}

		/// <summary>
		/// Runs for three times the snap duration; progress is clamped, so the last frame evaluates
		/// the curve at exactly 1 before the object is destroyed.
		/// </summary>
		IEnumerator ShrinkAndDestroy()
		{
			float progress = 0;
			while (progress < 1f)
			{
				progress = Mathf.Clamp01(progress + Time.deltaTime / (3f * UI.Consts.SnapSpeedInSeconds));
				transform.localScale = UnityEngine.Vector3.one * DestroyAnimationSize.Evaluate(progress);
				yield return null;
			}

			Destroy(gameObject);
		}

		/// <summary>
		/// A null value leaves both texts unchanged. With truncation on, a value of six or more
		/// characters is cut to five plus "..": "Hello world" becomes "Hello..", while "Hello"
		/// stays as is. A value holding any surrogate code unit is left whole, so a surrogate pair
		/// is never split.
		/// </summary>
		private void UpdateViewText(string value, bool concatinateString)
		{
			string visualString = value;
			if (visualString != null)
			{
                //NOTE This is where we cut the string downn for longer texts instertions (value is the text inserted, including "text", symbol could be ommitable)
				if (concatinateString && visualString.Length >= 6)
				{
					if (System.Text.RegularExpressions.Regex.Match(visualString, "\\p{Cs}").Success == false)    // Doesn't contain surrogates
					{
                       visualString = visualString.Substring(0, 5) + "..";
                    }
				}

				// The input field gets the plain string, and the label gets the left-to-right
				// compensated version.
				LanguageManager.LocalizedString localizedString = LanguageManager.CompensateLeftToRight(visualString);

				if (InputField != null)
				{
					InputField.text = visualString;
				}

				if (Text != null)
				{
					Text.text = localizedString.Value;
				}
			}
		}

        public override void UpdateGhostPosition()
        {
            // The ghost copies the block's world position directly.
            if (ghostRectTransform)
            {
                ghostRectTransform.position = transform.position;
            }
        }

        /// <summary>
        /// Value changes from the model are shown shortened, unlike OnChangeValue during editing.
        /// </summary>
        public void DidChangeValue(string value)
		{
			UpdateViewText(value, true);
		}

		public void DidChangeParameterFormat(ParameterFormat parameterFormat)
		{
			// Update the Input Character Limit for the Input Fields
			UpdateInputFieldCharacterLimit();
		}

		private void UpdateInputFieldCharacterLimit()
		{
			if (InputField != null)
			{
				// Zero lifts the character limit, so every format gets an unlimited field.
				InputField.characterLimit = 0;
			}
		}


		public void DidChangePort(HardwarePort port)
		{
            // HardwareAddressingView only exists in some parameters
			if (HardwareAddressingView != null)
			{
				// A null port hides the addressing view; any other port is shown in it.
				if (port == null)
				{
					DeactivateParameterHardwareAddressingView();
				}
				else
				{
					HardwareAddressingView.Port = port;
				}
			}
		}

		public void DidChangeMode(string mode)
        {
            // ModeImages is filled by the factory with one sprite per mode name; a mode with no
            // entry leaves the icon unchanged.
            if (ModeImages != null && ModeImages.ContainsKey(mode))
            {
                IconImage.sprite = ModeImages[mode];
            }
        }

        //This method shows the keyboard based on single tapping on the inputfield
        void ShowKeyboard(UnityEngine.EventSystems.BaseEventData eventData)
        {
            // Show text and make the text field active
            UpdateViewText(Parameter.Value, false);
            // Shows the full value for editing, enables the field, puts the caret at the end, and
            // forwards the original pointer-down so the field takes focus from this same tap, then
            // pans the canvas toward the keyboard.
            SelectionHighlighter.Instance.SetPosition(this);
            InputField.enabled = true;

            // Select the default text
            InputField.MoveTextEnd(false);

            // Forward the tap down event to the input field
            UnityEngine.EventSystems.ExecuteEvents.Execute(InputField.gameObject, eventData, UnityEngine.EventSystems.ExecuteEvents.pointerDownHandler);

            // Pan the canvas to the keyboard location
            StartCoroutine(WaitForKeyboardAndAnimateBlockIntoView());
        }

        void ShowAdorner(UnityEngine.EventSystems.BaseEventData eventData)
        {
            UI.AdornerManager.Instance.ShowAdornerBasedOnParameter(eventData, Parameter);
        }

        /// <summary>
        /// Modes take priority and just toggle. On an instruction, only text and number inputs
        /// react: a String format opens the keyboard and the four numeric formats open the adorner,
        /// other formats do nothing. Off an instruction, text opens the keyboard, number opens the
        /// adorner and other types do nothing.
        /// </summary>
        public override void DidSingleTap(UnityEngine.EventSystems.BaseEventData eventData)
		{
            UnityEngine.Debug.Log(Parameter.ParameterFormat + " format of parameter");
            UnityEngine.Debug.Log(Parameter.ParameterTypeDefinition.ParameterType + " is the type");

			// when the parameter has a mode, simply toggle it instead of doing anything else
			if (Parameter.Modes != null && Parameter.Modes.Length > 0)
			{
				Parameter.ToggleModes();
				return;
			}

            if (Parameter.Instruction != null)
            {
                if(Parameter.ParameterTypeDefinition.ParameterType == ParameterType.TextInput
                    || Parameter.ParameterTypeDefinition.ParameterType == ParameterType.NumberInput)
                {
                    if (Parameter.Instruction.InstructionTypeDefinition.ParameterFormatDefinition.SupportedFormat == ParameterFormat.String)
                    {
                        // For Say and LED text
                        ShowKeyboard(eventData);
                    }
                    else if (Parameter.Instruction.InstructionTypeDefinition.ParameterFormatDefinition.SupportedFormat == ParameterFormat.Float ||
                        Parameter.Instruction.InstructionTypeDefinition.ParameterFormatDefinition.SupportedFormat == ParameterFormat.NaturalInteger ||
                        Parameter.Instruction.InstructionTypeDefinition.ParameterFormatDefinition.SupportedFormat == ParameterFormat.PositiveFloat ||
                        Parameter.Instruction.InstructionTypeDefinition.ParameterFormatDefinition.SupportedFormat == ParameterFormat.LetterAndNaturalInteger)       // For random block and the wait block
                    {
                        // This opens up the adorner interface
                        ShowAdorner(eventData);
                    }
                }
                // Returns here so the detached-parameter rules below are never used for a
                // parameter on an instruction.
                return;
            }


            if(Parameter.ParameterTypeDefinition.ParameterType == ParameterType.TextInput)
            {
                ShowKeyboard(eventData);
                return;
            }
            else if(Parameter.ParameterTypeDefinition.ParameterType == ParameterType.NumberInput)
            {
                ShowAdorner(eventData);
            }


        }

        public override void OnLongPress()
		{
			// showing hardware adressing view when long pressing parameter
			if (Parameter.IsHardwareSensible)
			{
				// Only a hidden addressing view is activated, so repeated long presses do not
				// resend the notification.
				if (HardwareAddressingView.gameObject.activeSelf == false)
				{
					ActivateParameterHardwareAddressingView();
				}
			}
		}

        void ActivateParameterHardwareAddressingView()
        {
			if (Parameter.Port == null)
			{
				// A parameter without a port gets a default one on hub One, left side, before the
				// view shows it.
				Parameter.Port = new HardwarePort(HardwarePort.HardwarePortHub.One, HardwarePort.HardwarePortHubConnectorSide.Left);
			}

			HardwareAddressingView.Port = Parameter.Port;

            HardwareAddressingView.gameObject.SetActive(true);
            // The true or false flag tells listeners whether an addressing view is now visible.
            NotificationCenter.Instance.OnHardwareAddressingViewChange(new NotificationCenter.HardwareAddressingViewChangeEventArgs(true));
        }

        void DeactivateParameterHardwareAddressingView()
        {        
            HardwareAddressingView.gameObject.SetActive(false);
            NotificationCenter.Instance.OnHardwareAddressingViewChange(new NotificationCenter.HardwareAddressingViewChangeEventArgs(false));
        }


		private void HardwareAddressingViewWasSingleTapped(object sender, System.EventArgs e)
		{
			var addressingView = sender as HardwareAddressingView;
			// Taps from any other addressing view, or after the Parameter is gone, are ignored.
			if (addressingView != null && Parameter != null && addressingView.Equals(HardwareAddressingView))
			{
				Parameter.TogglePort();
			}
		}
	}
}
