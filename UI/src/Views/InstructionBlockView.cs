/*
 * Ties one model Instruction to its on-screen block and handles its layout and input. It places
 * the attach points and the optional hardware-addressing and key-character widgets, and it reacts
 * to taps, long presses and keyboard input. Initialize must run first, because it sets
 * Instruction, registers the block as a state listener, and creates or removes the addressing
 * widget. PostFactoryInitialize then positions points from the block's size and world corners.
 * Position, parenting and transform calls act on transform.parent, so the whole container moves
 * rather than this object alone. The InstructionDid... callbacks move that container, together
 * with the block's ghost, to a previous block, a loop or the canvas.
 */
using Managers;
using Messaging;
using Model;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Views
{
    public class InstructionBlockView : BlockView, IInstructionStateListener
    {
        public InstructionView InstructionView { get; private set; }
        public Instruction Instruction { get; private set; }

        public RectTransform BottomAttachPoint;
        public Transform RightAttachPoint;

        public GameObject HardwareAddressingViewPrefab;
        public Transform HardwareAddressingTouchPoint;
        public HardwareAddressingView HardwareAddressingView { get; set; }

        public Text TextInput;

        public Color NormalBackgroundColor;
        public Color ExecutionHighlightColor;
        public AnimationCurve ExecutionCurve;
        /// <summary>
        /// Per-frame state for the WaitFor pulse in Update: running keeps last frame's executing
        /// flag and timer counts seconds since execution began.
        /// </summary>
        private float timer;
        private bool running;

        private void OnGUI()
        {
            if (Event.current.isKey)
            {
                // Each key event seen by OnGUI is handed on as a one-character string, so
                // Instruction must already be set by Initialize.
                Instruction.OnKeyboardKeyPressed(Event.current.character.ToString());
            }
        }

        private void Update()
        {
            // Only WaitFor blocks pulse; every other type leaves the background to the highlight
            // logic.
            if (Instruction != null && Instruction.InstructionTypeDefinition != null
                && Instruction.InstructionTypeDefinition.InstructionType == InstructionType.WaitFor)
            {
                bool instructionIsExecuting = Instruction.IsExecuting();
                // On the frame execution starts the timer resets, so the pulse begins at the
                // highlight colour. On the frame it stops the normal colour is restored; otherwise
                // the block would keep the last tint it was given.
                if (instructionIsExecuting && !running)
                {
                    this.timer = 0.0f;
                }
                else if (!instructionIsExecuting && running)
                {
                    BackgroundImage.color = NormalBackgroundColor;
                }

                running = instructionIsExecuting;
                if (running)
                {
                    this.timer += Time.deltaTime;
                    // timer % 1 repeats the curve once per second; after 2.3 s it samples the
                    // curve at 0.3. Lerp gives ExecutionHighlightColor at progress 0 and
                    // NormalBackgroundColor at 1.
                    float progress = this.ExecutionCurve.Evaluate(this.timer % 1);

                    BackgroundImage.color = Color.Lerp(ExecutionHighlightColor, NormalBackgroundColor, progress);
                }
            }
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            this.Instruction.Port = null;
        }

        public override void PostFactoryInitialize()
        {
            base.PostFactoryInitialize();
            if (HardwareAddressingTouchPoint && this.HardwareAddressingView)
            {
                // The touch point is set half the block's initial width to the right and raised by
                // the addressing view's height. With width 4 and a view height of 1.5, it lands 2
                // right and 1.5 up from the block's position.
                HardwareAddressingTouchPoint.position = transform.position + Vector3.right * OwnInitialVisualSizeX * 0.5f
                    + Vector3.up * this.HardwareAddressingView.GetComponent<RectTransform>().sizeDelta.y;
            }

            // The right edge is where the next block's container is parented in
            // InstructionDidGainPreviousInstruction.
            RightAttachPoint.position = transform.position + Vector3.right * OwnInitialVisualSizeX;

            if (Instruction.InstructionTypeDefinition.MayHaveParameter())
            {
                Vector3 bottomPos = BottomAttachPoint.position;

                // GetWorldCorners fills bottom-left, top-left, top-right, bottom-right, so
                // references[1] is the top-left corner. With top-left (0, 10), size 4 by 2 and a
                // right-edge offset of 1, the point lands at (3, 8).
                Vector3[] references = new Vector3[4];
                this.GetComponent<RectTransform>().GetWorldCorners(references);

                bottomPos.y = references[1].y - OwnInitialVisualSizeY;
                bottomPos.x = references[1].x + OwnInitialVisualSizeX - BottomAnchorFromRightVisualEdge;
                BottomAttachPoint.position = bottomPos;
            }
            else
            {
                // A block whose type can never take a parameter loses the bottom point entirely.
                Destroy(BottomAttachPoint.gameObject);
            }

            // The prefab may carry no InputField, in which case neither branch runs.
            if (this.InputField != null)
            {
                if (this.Instruction.InstructionTypeDefinition.InstructionType != InstructionType.StartOnKeyPress)
                {
                    // If this is not a KeyPress block -> destroy the InputField object.
                    Destroy(this.InputField.gameObject);
                }
                else
                {
                    // Write the character from the Instruction as a starting point
                    this.InputField.text = this.Instruction.OnKeyCharacter;
                }
            }
        }

        protected override void ConfigureDynamicColliders()
        {
            base.ConfigureDynamicColliders();

            // Start-category blocks drop their left collider, and every instruction block drops
            // its top collider. The remaining colliders are whatever the base configuration
            // created.
            if (LeftCollider != null && Instruction.InstructionTypeDefinition.InstructionCategory == InstructionCategory.Start)
            {
                Destroy(LeftCollider.gameObject);
            }

            if (TopCollider != null)
            {
                Destroy(TopCollider.gameObject);
            }
        }

        public void Initialize(InstructionView instructionView, Instruction instruction)
        {
            // Base initialization runs before the model is attached, so it cannot rely on
            // Instruction.
            this.Initialize();
            InstructionView = instructionView;
            Instruction = instruction;
            Instruction.RegisterInstructionStateListener(this);
            if (Instruction.InstructionTypeDefinition.SupportedHardwareAddressingMode != Hardware.HardwareAddressing.Mode.Unsupported)
            {
                // The addressing view is created hidden, centred on the touch point and given the
                // instruction's current port. A long press shows it later through
                // ActivateInstructionHardwareAddressingView.
                GameObject hardwareAddressingViewGo = GameObject.Instantiate(this.HardwareAddressingViewPrefab, transform.position, transform.rotation);
                if (hardwareAddressingViewGo)
                {
                    hardwareAddressingViewGo.SetActive(false);
                    this.HardwareAddressingView = hardwareAddressingViewGo.GetComponent<HardwareAddressingView>();

                    HardwareAddressingView.transform.SetParent(this.HardwareAddressingTouchPoint);
                    HardwareAddressingView.transform.localPosition = Vector3.zero;
                    this.HardwareAddressingView.Port = Instruction.Port;
                    // Single taps on the addressing view cycle the instruction's port in
                    // HardwareAddressingViewWasSingleTapped.
                    this.HardwareAddressingView.DidSingleTap += this.HardwareAddressingViewWasSingleTapped;
                }
                else
                {
                    // On failure HardwareAddressingView stays null, so PostFactoryInitialize's
                    // check skips positioning the touch point.
                    Destroy(this.HardwareAddressingTouchPoint.gameObject);
                    Debug.LogError("Failed to instantiate HardwareAddressingView");
                }
            }
            else
            {
                // Blocks without addressing support keep HardwareAddressingView null, which makes
                // PostFactoryInitialize skip the touch point.
                Destroy(this.HardwareAddressingTouchPoint.gameObject);
            }
        }

        public override float TotalVisualSizeX()
        {
            // Both size and ghost come from the InstructionView, which covers this block and every
            // block chained after it.
            return InstructionView.TotalVisualSizeX();
        }

        public override Ghosts.GhostView GetGhostRepresentation()
        {
            return InstructionView.GetGhostRepresentation();
        }

        /// <summary>
        /// Position, Transform and the parent accessors all refer to transform.parent, which the
        /// factory sets to the InstructionView object. Moving it therefore moves this block along
        /// with everything parented beneath it.
        /// </summary>
        public override Vector3 Position()
        {
            return transform.parent.position;
        }

        public override void SetPositionInstantly(Vector2 position)
        {
            // The z value is taken from the canvas planeDistance, so a repositioned container sits
            // on the canvas plane whatever z it had before.
            transform.parent.position = new Vector3(position.x, position.y, ProgrammingCanvas.Instance.Canvas.planeDistance);
        }

        public override Transform Transform()
        {
            return transform.parent;
        }

        public override Transform ParentTransform()
        {
            // The container's own parent is the previous block's right attach point, a loop's
            // inner attach point, or the canvas content.
            return transform.parent.parent;
        }

        public override void SetParentTransform(Transform newTransform)
        {
            transform.parent.SetParent(newTransform);
        }

        public override void LiftStrip(bool showLiftUp)
        {
            InstructionView.LiftStrip(showLiftUp);
        }

        public override void SetHighlight(bool highlight)
        {
            base.SetHighlight(highlight);

            // Specific TextInput changes for the key press block
            if (this.Instruction.InstructionTypeDefinition.InstructionType == InstructionType.StartOnKeyPress)
            {
                // When highlighted, the key text shrinks from 20 to 16 and moves 0.35 down; when
                // unhighlighted it grows back and moves 0.35 up. The move is relative, so true and
                // false calls must alternate to keep the text in place.
                this.TextInput.fontSize = highlight ? 16 : 20;
                this.TextInput.transform.position = highlight ? this.TextInput.transform.position + Vector3.down * 0.35f : this.TextInput.transform.position + Vector3.up * 0.35f;
            }
        }

        public override void DidSingleTap(BaseEventData eventData)
        {
            switch (Instruction.InstructionTypeDefinition.InstructionType)
            {
                // A Start block begins its strip only when the strip is not already executing, and
                // clears the display label each time.
                case InstructionType.Start:
                    if (Instruction.IsStripExecuting() == false)
                    {
                        // Start execution
                        AnalyticsLogger.Instance.LogApplicationEvent("Execution Started", LoggerTarget.All);
                        AppManager.Instance.ExecutionEngine.StartStripExecution(Instruction);
                        DisplayPaneModel.Instance.Label = ""; // Clear label
                    }
                    break;
                // A key-press block does not start its strip directly; it reports its stored key
                // through ViewManager.OnKeyPressed.
                case InstructionType.StartOnKeyPress:
                    if (Instruction.IsStripExecuting() == false)
                    {
                        // Start execution
                        AnalyticsLogger.Instance.LogApplicationEvent("Execution Started", LoggerTarget.All);
                        AppManager.Instance.ViewManager.OnKeyPressed(Instruction.OnKeyCharacter);

                    }
                    break;
                // Mode-switching types cycle their mode on tap, and DisplayResize does the same in
                // its own case. Any other type ignores the tap.
                case InstructionType.MotorThisWay:
                case InstructionType.MotorThatWay:
                case InstructionType.DisplayAdd:
                    Instruction.ToggleModes();
                    break;
                case InstructionType.DisplayResize:
                    Instruction.ToggleModes();
                    break;
            }
        }

        public override void OnLongPress()
        {
            // The addressing view is shown only when the type supports it and it is not already
            // active. This relies on Initialize having created HardwareAddressingView.
            if (Instruction.InstructionTypeDefinition.SupportedHardwareAddressingMode != Hardware.HardwareAddressing.Mode.Unsupported
                && !this.HardwareAddressingView.gameObject.activeSelf)
            {
                this.ActivateInstructionHardwareAddressingView();

                // A custom tracking event is queued through the logger each time the addressing
                // view is opened this way.
                AnalyticsLogger.Instance.AddAdobeLoggerAction(() =>
                {
                    AnalyticsLogger.Instance.AdobeLogger.tracker.TrackCustom("code.toggleMultihub", new System.Collections.Generic.Dictionary<string, object>());
                });
            }

            if (Instruction.InstructionTypeDefinition.InstructionType == InstructionType.StartOnKeyPress)
            {
                // A long press on a key-press block opens its one-key editor: highlighter,
                // refreshed text, focused input field and highlighted text. A coroutine then
                // animates the block into view.
                SelectionHighlighter.Instance.SetPosition(this);
                UpdateInputFieldText(this.Instruction.OnKeyCharacter);
                InputField.enabled = true;
                InputField.ActivateInputField();

                this.SetHighlight(true);
                StartCoroutine(WaitForKeyboardAndAnimateBlockIntoView());
            }
        }

        public void OnInputFieldChange(string value)
        {
            // The raw typed value, not the normalised one, decides whether the field closes.
            UpdateInputFieldText(value);

            // If a character is filled out, start the coroutine that closes for the keyboard for the user, otherwise they have to click outside again.
            if (value != "")
            {
                StartCoroutine(DisableField());
            }
        }

        private void UpdateInputFieldText(string value)
        {
            // Empty input or a single space clears the key on both the field and the model.
            if (value == "" || value == " ")
            {
                this.InputField.text = this.Instruction.OnKeyCharacter = "";
            }

            // Allows users to only be able to write 1 in the input field
            // Since clicking space will remove the whitespace
            // they will not be able to write 'space' as a character
            else if (value.Length < 3 && value.Length > 0)
            {
                // Keep only the last character the user typed
                string newKeyChar =  value.Substring(value.Length - 1, 1);

                // Update Visually + Update in model
                this.InputField.text = this.Instruction.OnKeyCharacter = newKeyChar;
            }
            else
            {
                // Three or more characters fall back to "A"; "abc" becomes "A", while "ab" keeps
                // "b".
                this.InputField.text = this.Instruction.OnKeyCharacter = "A";
            }
        }

        IEnumerator DisableField()
        {
            // Deactivation waits until the end of the current frame instead of running inside the
            // change callback.
            yield return new WaitForEndOfFrame();
            // Prevent the user to edit the input text again
            InputField.DeactivateInputField();
        }

        public void OnInputFieldEnd(string value)
        {
            // This undoes the long-press setup: it hides the highlighter, puts the text back and
            // disables the field. BTKeyboardDetectionManager, when present, then takes input focus
            // again.
            SelectionHighlighter.Instance.Hide(this);
            SetHighlight(false);
            InputField.enabled = false;

            if (AppManager.Instance.BTKeyboardDetectionManager != null)
            {
                AppManager.Instance.BTKeyboardDetectionManager.BecomeFirstResponder(true);
            }
        }

        #region HardwareAddressingView

        private void ActivateInstructionHardwareAddressingView()
        {
            if (Instruction.InstructionTypeDefinition.SupportedHardwareAddressingMode == Hardware.HardwareAddressing.Mode.Unsupported)
            {
                Debug.LogWarning("Cannot add hardware addressing view for mode HardwarePortAddressingModeAll");
                return;
            }

            // A port is created only when none is set. ByPort gets hub One on the Left connector
            // and ByHub gets hub One on the Internal side; any other mode leaves Port null.
            if (Instruction.Port == null)
            {
                if (Instruction.InstructionTypeDefinition.SupportedHardwareAddressingMode == Hardware.HardwareAddressing.Mode.ByPort)
                {
                    Instruction.Port = new Hardware.HardwarePort(Hardware.HardwarePort.HardwarePortHub.One, Hardware.HardwarePort.HardwarePortHubConnectorSide.Left);
                }
                else if (Instruction.InstructionTypeDefinition.SupportedHardwareAddressingMode == Hardware.HardwareAddressing.Mode.ByHub)
                {
                    Instruction.Port = new Hardware.HardwarePort(Hardware.HardwarePort.HardwarePortHub.One, Hardware.HardwarePort.HardwarePortHubConnectorSide.Internal);
                }
            }
            this.HardwareAddressingView.Port = Instruction.Port;

            // Enable interface element choose whether single motor or dual motors
            this.HardwareAddressingView.gameObject.SetActive(true);
            // Listeners are told the view is now shown; InstructionView.DidChangePort sends false
            // when the port is cleared.
            NotificationCenter.Instance.OnHardwareAddressingViewChange(
                new NotificationCenter.HardwareAddressingViewChangeEventArgs(true)
            );
        }

        void HardwareAddressingViewWasSingleTapped(object sender, System.EventArgs e)
        {
            HardwareAddressingView view = sender as HardwareAddressingView;
            // Only taps from this block's own view toggle the port, so a tap event from some other
            // view is ignored.
            if (view != null && view.Equals(this.HardwareAddressingView))
            {
                this.Instruction.TogglePort();
            }
        }

        #endregion

        /// <summary>
        /// Given a mode as string, update the image to display matching the mode chosen.
        /// </summary>
        /// <param name="mode"></param>
        public void UpdateIconImageFromMode(string mode)
        {
            // Try and have some compatibility for future changes
            // So it doesn't crash in external Instructions added after release.
            if (ModeImages != null && ModeImages.ContainsKey(mode))
            {
                // ModeImages is filled by the factory from Instruction.Modes, so a mode with no
                // entry leaves the icon unchanged.
                IconImage.sprite = ModeImages[mode];
            }
        }

        /// <summary>
        /// Empty here; subclasses may override these parameter callbacks.
        /// </summary>
        public virtual void InstructionDidLooseParameter(Instruction instruction)
        {
        }

        public virtual void InstructionDidGainParameter(Instruction instruction)
        {
        }

        public void InstructionDidLoosePreviousInstruction()
        {
            // Once detached, the container returns to the canvas content and the ghost returns to
            // the shared ghost container.
            SetParentTransform(ProgrammingCanvas.Instance.Content.transform);
            Ghost.transform.SetParent(ProgrammingCanvas.Instance.GhostContainer.transform);
        }

        public void InstructionDidGainPreviousInstruction()
        {
            if (Instruction == null)
            {
                return;
            }

            // If the previous link is not an Instruction, or it has no view, the block stays where
            // it is.
            Instruction previousInstruction = Instruction.PreviousInstruction as Instruction;
            if (previousInstruction != null && previousInstruction.View)
            {
                SetParentTransform(previousInstruction.View.RightAttachPoint);
                SetPositionAndAnimate(previousInstruction.View.RightAttachPoint.position, 3);
                // The ghost is parented under the ghost of the previous block's strip, so the two
                // strips' ghosts move as one.
                Ghost.transform.SetParent(previousInstruction.View.InstructionView.GetGhostRepresentation().transform);
            }
        }

        public void InstructionDidLooseContainingLoopInstruction()
        {
            SetParentTransform(ProgrammingCanvas.Instance.Content.transform);
            Ghost.transform.SetParent(ProgrammingCanvas.Instance.GhostContainer.transform);
        }

        public void InstructionDidGainContainingLoopInstruction()
        {
            Instruction containingLoopInstruction = Instruction.ContainingLoopInstruction;
            if (containingLoopInstruction != null && containingLoopInstruction.View)
            {
                // The containing loop's view is cast to LoopBlockView to reach InnerAttachPoint,
                // so loop instructions need a LoopBlockView.
                SetParentTransform((containingLoopInstruction.View as LoopBlockView).InnerAttachPoint);
                SetPositionAndAnimate((containingLoopInstruction.View as LoopBlockView).InnerAttachPoint.position, 3);
                Ghost.transform.SetParent(containingLoopInstruction.View.GetGhostRepresentation().transform);
            }
        }

        public virtual void DisconnectedFromLeftSideLoop()
        {
            // The block is nudged one unit to the right of its current container position.
            SetPositionAndAnimate(Position() + new Vector3(1, 0), 3);
        }
    }
}
