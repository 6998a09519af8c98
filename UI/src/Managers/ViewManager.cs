/*
 * Keeps the list of block views on the programming canvas and creates new blocks for dragging.
 * Instruction, parameter and comment blocks are built by factories, logged as block adds, parented
 * to the canvas content, and passed to InitiateItemDrag, which hands the current pointer gesture
 * to the new block. It is also the LAN listener and keyboard delegate: a LAN message starts
 * StartOnMessage strips whose parameter matches it, and key characters go to StartOnKeyPress
 * blocks. Initialize must run before messages or characters arrive, and Update ticks the LAN
 * controller every frame.
 */
using Messaging;
using System.Collections.Generic;
using UnityEngine;
using Views;
using UnityEngine.EventSystems;
using Model;
using BTKeyboardDetection;
using Extensions;

namespace Managers
{

    public class ViewManager : Manager, ILANControllerListener, IBTKeyboardDetectionManagerDelegate
    {
        /// <summary>
        /// Filled by AddView and reduced by RemoveView; the LAN and key-press handlers scan only
        /// these views.
        /// </summary>
        public List<BlockView> ViewOnCanvas = new List<BlockView>();

        public int count = 0;

        /// <summary>
        /// Static, so it is shared by every ViewManager instance and can be read by other classes
        /// without an instance.
        /// </summary>
        public static List<BlockView> CurrentlyDraggedViews = new List<BlockView>();


        /// <summary>
        /// Applies the ghost container's rotation and scale through TransformVector; position is
        /// ignored, so the result suits directions or offsets, not points.
        /// </summary>
        public static Vector3 TranslateVectorToCanvasVector(Vector3 worldVector)
        {
            return ProgrammingCanvas.Instance.GhostContainer.transform.TransformVector(worldVector);
        }

        void Update()
        {
            // Ticks the LAN controller once per Unity frame; Initialize makes this object its
            // listener.
            LANController.Instance.Tick();
        }

        /// <summary>
        /// Compares each StartOnMessage block's parameter value with the message using Equals, so
        /// the value must equal the message string itself for the strip to start.
        /// </summary>
        public void DidReceiveLANMessage(string message)
        {
            foreach (var blockView in ViewOnCanvas)
            {
                InstructionBlockView blockInstructionView = blockView as InstructionBlockView;
                if (blockInstructionView != null && blockInstructionView.Instruction.InstructionTypeDefinition.InstructionType == InstructionType.StartOnMessage)
                {
                    if (blockInstructionView.Instruction.Parameter != null && blockInstructionView.Instruction.Parameter.Value.Equals(message))
                    {
                        // Skipping strips that are already executing keeps a repeated message from
                        // starting the same strip again while it runs.
                        if (!blockInstructionView.Instruction.IsStripExecuting())
                        {
                            AnalyticsLogger.Instance.LogApplicationEvent("LAN Execution Started", LoggerTarget.All);
                            AppManager.Instance.ExecutionEngine.StartStripExecution(blockInstructionView.Instruction);
                        }
                    }
                }
            }
        }

        public void BTKeyboardCharacterChangeDetected(string character)
        {
            this.OnKeyPressed(character);
        }

        /// <summary>
        /// Unlike the LAN path, no matching happens here: every StartOnKeyPress block on the canvas
        /// receives the character and decides for itself.
        /// </summary>
        public void OnKeyPressed(string character)
        {
            // go through each StartsOnKeyPress block and see if its value matches the received character
            foreach (var blockView in ViewOnCanvas)
            {
                InstructionBlockView blockInstructionView = blockView as InstructionBlockView;
                if (blockInstructionView != null && blockInstructionView.Instruction.InstructionTypeDefinition.InstructionType == InstructionType.StartOnKeyPress)
                {
                    blockInstructionView.Instruction.OnKeyboardKeyPressed(character);
                }
            }
        }

        /// <summary>
        /// Becomes the LAN controller's listener and, only when a keyboard detection manager
        /// exists, registers as its delegate.
        /// </summary>
        public override void Initialize()
        {
            LANController.Instance.Listener = this;
            if (AppManager.Instance.BTKeyboardDetectionManager != null)
            {
                AppManager.Instance.BTKeyboardDetectionManager.RegisterDelegate(this);
            }
        }

        /// <summary>
        /// There is no duplicate check, so adding the same view twice keeps two entries.
        /// </summary>
        public void AddView(BlockView view)
        {
            ViewOnCanvas.Add(view);
        }

        public void RemoveView(BlockView view)
        {
            ViewOnCanvas.TryRemove(view);
        }

        /// <summary>
        /// Logs a block add only for parameter types that have a definition, but always creates the
        /// block and starts its drag.
        /// </summary>
        public BlockView InitiateParameterDrag(Vector3 position, ParameterType parameterType, PointerEventData eventData)
        {
            if (ParameterFactory.Instance.ParameterTypeDefinitions != null && ParameterFactory.Instance.ParameterTypeDefinitions.ContainsKey(parameterType))
            {
                AnalyticsLogger.Instance.AddAdobeLoggerAction(
                    () => {
                        AnalyticsLogger.Instance.AdobeLogger.tracker.Programming.BlockAdd(parameterType.ToString());
                    }
                );
            }


            var newBlock = AppManager.Instance.ParameterBlockViewFactory.CreateParameterBlockView(ParameterFactory.Instance.CreateParameter(parameterType));
            // SetParent with worldPositionStays false keeps the block's local position, rotation
            // and scale under the canvas content, and InitiateItemDrag then sets its position.
            newBlock.transform.SetParent(ProgrammingCanvas.Instance.Content.transform, false);

            if (newBlock != null)
            {
                InitiateItemDrag(position, newBlock.gameObject, newBlock.gameObject.GetComponent<ParameterBlockView>(), eventData);
            }
            else
            {
                Debug.LogError("Tried to initiate parameter block but failed");
            }

            return newBlock;
        }

        /// <summary>
        /// Builds the view for the instruction type, wraps it in a block view, and parents the
        /// view's object to the canvas content; the two out values give the caller both handles.
        /// </summary>
        private void CreateInstructionViewFromInstructionType(InstructionType instructionType, out InstructionView instructionView, out InstructionBlockView instructionBlockView)
        {
            GameObject newObject = AppManager.Instance.InstructionViewFactory.CreateView(instructionType);
            instructionView = newObject.GetComponent<InstructionView>();
            instructionBlockView = AppManager.Instance.InstructionBlockViewFactory.CreateInstructionBlockView(instructionView, instructionType, true);
            newObject.transform.SetParent(ProgrammingCanvas.Instance.Content.transform, false);
        }

        /// <summary>
        /// Works like InitiateParameterDrag but for instructions. When the type definition asks for
        /// a default parameter, the instruction's parameter is detached and reattached with its own
        /// view, and its type is logged as a second block add.
        /// </summary>
        public BlockView InitiateInstructionDrag(Vector3 position, InstructionType instructionType, PointerEventData eventData)
        {
            if (InstructionFactory.Instance.InstructionTypeDefinitions != null && InstructionFactory.Instance.InstructionTypeDefinitions.ContainsKey(instructionType))
            {
                AnalyticsLogger.Instance.AddAdobeLoggerAction(
                    () => {
                        AnalyticsLogger.Instance.AdobeLogger.tracker.Programming.BlockAdd(instructionType.ToString());
                    }
                );
            }

            InstructionView instructionView;
            InstructionBlockView instructionBlockView;

            CreateInstructionViewFromInstructionType(instructionType, out instructionView, out instructionBlockView);

            Debug.Log("The instruction block has type: " + instructionType + " and instruction " + instructionBlockView.Instruction.InstructionTypeDefinition.ToString() + " needs default parameter? " + instructionBlockView.Instruction.InstructionTypeDefinition.AttachDefaultParameter);
            if (instructionBlockView.Instruction.InstructionTypeDefinition.AttachDefaultParameter)
            {
                var parameter = instructionBlockView.Instruction.Parameter as Parameter;
                // The parameter reference is saved before ChangeParameter(null) clears it, so it
                // can still be passed to AttachDefaultParameterView and logged.
                instructionBlockView.Instruction.ChangeParameter(null);
                AppManager.Instance.InstructionBlockViewFactory.AttachDefaultParameterView(instructionBlockView.Instruction, parameter);
                AnalyticsLogger.Instance.AddAdobeLoggerAction(
                    () => {
                        // This check runs when the logged action executes, so an instruction
                        // without a parameter logs only its own type.
                        if (parameter != null)
                        {
                            AnalyticsLogger.Instance.AdobeLogger.tracker.Programming.BlockAdd(parameter.Type.ToString());
                        }
                    }
                );
            }

            if (instructionBlockView != null && instructionView != null)
            {
                InitiateItemDrag(position, instructionView.gameObject, instructionBlockView, eventData);
            }
            else
            {
                Debug.LogError("Tried to initiate instruction block but failed");
            }

            return instructionBlockView;
        }
        /// <summary>
        /// Builds the same block as InitiateInstructionDrag, including the default parameter, but
        /// starts no drag; the block is only created and returned.
        /// </summary>
        public BlockView InitiateGhostInstructionDrag(Vector3 position, InstructionType instructionType, PointerEventData eventData)
        {
            if (InstructionFactory.Instance.InstructionTypeDefinitions != null && InstructionFactory.Instance.InstructionTypeDefinitions.ContainsKey(instructionType))
            {
                AnalyticsLogger.Instance.AddAdobeLoggerAction(
                    () => {
                        AnalyticsLogger.Instance.AdobeLogger.tracker.Programming.BlockAdd(instructionType.ToString());
                    }
                );
            }

            InstructionView instructionView;
            InstructionBlockView instructionBlockView;

            CreateInstructionViewFromInstructionType(instructionType, out instructionView, out instructionBlockView);

            if (instructionBlockView.Instruction.InstructionTypeDefinition.AttachDefaultParameter)
            {
                var parameter = instructionBlockView.Instruction.Parameter as Parameter;
                instructionBlockView.Instruction.ChangeParameter(null);
                AppManager.Instance.InstructionBlockViewFactory.AttachDefaultParameterView(instructionBlockView.Instruction, parameter);
                AnalyticsLogger.Instance.AddAdobeLoggerAction(
                    () => {
                        if (parameter != null)
                        {
                            AnalyticsLogger.Instance.AdobeLogger.tracker.Programming.BlockAdd(parameter.Type.ToString());
                        }
                    }
                );
            }

            return instructionBlockView;
        }

        /// <summary>
        /// Comment blocks log a block add with no definition check, before the block is created.
        /// </summary>
        public BlockView InitiateCommentDrag(Vector3 position, PointerEventData eventData)
        {
            AnalyticsLogger.Instance.AddAdobeLoggerAction(
                () => {
                    AnalyticsLogger.Instance.AdobeLogger.tracker.Programming.BlockAdd("Comment");
                }
            );

            var newBlock = AppManager.Instance.CommentBlockViewFactory.CreateCommentBlockView();
            newBlock.transform.SetParent(ProgrammingCanvas.Instance.Content.transform, false);
            if (newBlock != null)
            {
                InitiateItemDrag(position, newBlock.gameObject, newBlock, eventData);
            }
            else
            {
                Debug.LogError("Tried to initiate comment block but failed");
            }

            return newBlock;
        }

        /// <summary>
        /// Makes a newly created block the drag target of the pointer gesture already in progress.
        /// </summary>
        public void InitiateItemDrag(Vector3 position, GameObject newObject, BlockView blockView, PointerEventData eventData)
        {

            // Uses Unity's object bool check, so a null or destroyed GameObject skips the whole
            // drag.
            if (newObject)
            {
                // stop the palette scrolling
                ExecuteEvents.Execute(
                    UI.PalettePanel.Instance.CustomScrollRect.gameObject,
                    eventData,
                    ExecuteEvents.endDragHandler
                );

                // initiate the element drag 
                blockView.SetPositionInstantly(new Vector2(position.x, position.y));

                // Pointing dragging, pointerDrag, pointerPress and pointerEnter at the block makes
                // the event system send the rest of this gesture's drag and release events to the
                // block instead of the palette.
                eventData.dragging = true;
                eventData.pointerDrag = blockView.gameObject;
                eventData.pointerPress = blockView.gameObject;
                eventData.pointerEnter = blockView.gameObject;
                EventSystem.current.SetSelectedGameObject(blockView.gameObject);
                // Pointer-down is sent before begin-drag, the same order a real press followed by
                // a drag produces.
                ExecuteEvents.Execute(
                    blockView.gameObject,
                    eventData,
                    ExecuteEvents.pointerDownHandler
                );
                ExecuteEvents.Execute(
                    blockView.gameObject,
                    eventData,
                    ExecuteEvents.beginDragHandler
                );
            }

        }


    }
}
