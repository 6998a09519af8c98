using Managers;
using Model;
using UI.CanvasInput;
using UI.ListMenu;
using UnityEngine;
using UnityEngine.EventSystems;
using Views;
using Messaging;
using UI.Elements;

namespace UI{
	/// <summary>
	/// Handles tap, long press and drag of one block; dropping over the panel deletes the block.
	/// </summary>
	public class DragAndDrop: MonoBehaviour , IPointerDownHandler ,IPointerUpHandler, IDragHandler, IBeginDragHandler, IEndDragHandler {
		public BlockView BlockView;

		/// <summary>
		/// A Vector3 literal is assigned; its z is dropped by the Vector2 field.
		/// </summary>
		public Vector2 InitialDragPoint = new Vector3(-1,1); //Did it this way becuase in strips the block bounds are actullay where the anchore is

		private  Vector3 selectedOffset;

		private float lastPointerDownTime = -1;

		private bool mouseDown;
		private bool longPressed;
		/// <summary>
		/// A press held past one second of real time counts as a long press, once per press.
		/// </summary>
		private const float LongPressTimeout = 1.0f;

		public bool IgnoreMouse; //only for snapping animation strip

		private int dragBeginFrameCount;

		public void Start(){
			selectedOffset = InitialDragPoint;
		}

		public void OnDrag(PointerEventData eventData) {
			if (IgnoreMouse) {
				return;
			}

			if (IsDragging) {
				
				Vector3 pos;
				RectTransformUtility.ScreenPointToWorldPointInRectangle( GetComponent<RectTransform>(), eventData.position, Camera.main, out pos);
				BlockView.SetPositionInstantly(pos + selectedOffset);
				BlockView.Fade(PanelContainer.Instance.AbovePoint(eventData.position));
            }
		}

		public bool IsDragging {get; private set;}
		public void OnPointerDown(PointerEventData eventData){
			if (IgnoreMouse) {
				return;
			}

			lastPointerDownTime = Time.realtimeSinceStartup;
			mouseDown = true;

		}

		// Long press check. 
		private void Update()
		{
			// Real time is used so the long press still fires when game time is scaled or paused.
			if (mouseDown && !IsDragging && Time.realtimeSinceStartup - lastPointerDownTime > LongPressTimeout && !longPressed)
			{
				longPressed = true;
				BlockView.OnLongPress();
			}
		}


		public void OnPointerUp(PointerEventData eventData){
			if (IgnoreMouse) {
				return;
			}

			// A release that ended a drag or a long press is not also a tap.
			if (!IsDragging && !longPressed)
			{
				BlockView.DidSingleTap(eventData);
			}
			
			longPressed = false;
			mouseDown = false;
        }

		// We keep previous position info for when we want our block to revert to snap where is was.
		Instruction UnsnappedFrom;
		SnapRule UnsnappedFromEdge;
		Vector3 UnsnappedPosition;

		public void OnBeginDrag(PointerEventData eventData){		
			CanvasContentSizeManager.Instance.EnablePhysicsSimulation(true);

			// Do not begin drag if this block view is still animating.
			if(!BlockView.CompletingSnappingAnimation){
				// initiate a drag operation.
                
                // Cancel all pending save operations.
                AppManager.Instance.CancelDelayedSave();

                // Remembered so a drop within 5 frames can be treated as dropping the block back
                // where it was.
                dragBeginFrameCount = Time.frameCount;
				// Recorded before unsnapping so the block can be re-attached to the same neighbour
				// and edge.
				UnsnappedPosition = BlockView.Position();

				ParameterBlockView paramBlock =  BlockView as ParameterBlockView;
				InstructionBlockView instBlock =  BlockView as InstructionBlockView;
				if(paramBlock && paramBlock.Parameter.Instruction != null){
					UnsnappedFrom = paramBlock.Parameter.Instruction;
					UnsnappedFromEdge = SnapRule.Below;
				} else if(instBlock && instBlock.Instruction.PreviousInstruction != null){
					UnsnappedFrom = instBlock.Instruction.PreviousInstruction as Instruction;
					UnsnappedFromEdge = SnapRule.Right;
				} else{
					UnsnappedFrom = null;
					UnsnappedFromEdge = SnapRule.None;
				}

				IsDragging = true;

				AdornerManager.Instance.HideOnBlockDrag();

                Managers.ViewManager.CurrentlyDraggedViews.Add(BlockView);

				// First stop the execution of ourselves and all our children (when dragging a strip).
				HaltInstructionExecutionForDraggedStrip();

				BlockView.LiftStrip(true);
				if (BlockView.Snap != null) {
					//Revert snap here.
					BlockView.Snap.DisconnectFromPrevious();
				}

				// Colliders are switched after the snap is broken, so they reflect the strip's new
				// first and last blocks.
				SetColliderToDragState(true);

				// Here we calculate the offset so it won't look like the 
                // block is 'jumping' to the pointer position
                selectedOffset = gameObject.transform.position -
				                 Camera.main.ScreenToWorldPoint(eventData.position );
                
				// Bring strip to the top when the strip is dragged
				BlockView.Transform().SetAsLastSibling();
	
				AppManager.Instance.GhostViewManager.RemoveGhost(false, BlockView);
            }
		}

        public void OnEndDrag(PointerEventData eventData) {

            // A save is queued only when a drag actually began, matching the cancel in
            // OnBeginDrag.
            if (IsDragging)
            {
                // prepare a save delay so we don't overload the stack on every block change.
                AppManager.Instance.EnqueDelayedSave();
            }
            
			IsDragging = false;

			// Special case - sensor block is already snapped but has no candidate. 
			if (dragBeginFrameCount+ 5 >= Time.frameCount && // We don't want an old snapped state, having been dragged a few frames ago does not count. 
			BlockView.Snap && // We have one of the snapping blocks.
			BlockView.Snap.CurrentlyValidatedCandidate == null){ // We have no candidate, this is what happens when you drop a block onto itself.

				// If the block hasn't been dragged somewhere off-screen, re-establish the snap connection.
				if((UnsnappedPosition - BlockView.Position()).magnitude < 0.5f){
					BlockView.Snap.ChangeValidatedCandidate(UnsnappedFrom);
					BlockView.Snap.CurrentlyValidatedSnapRule = UnsnappedFromEdge;
				}
			}

			if (!IgnoreMouse && BlockView.Snap != null){
				BlockView.Snap.SnapBasedOnCurrentlyValidatedViews();
			}

			SetColliderToDragState(false);

			BlockView.LiftStrip(false);
			BlockView.Fade(PanelContainer.Instance.AbovePoint(eventData.position));
			
			// Dropping over the delete panel destroys the block's root object; analytics logging
			// is queued after it.
			if (PanelContainer.Instance.AbovePoint(eventData.position)) {
				Destroy(BlockView.Transform().gameObject);

                AnalyticsLogger.Instance.AddAdobeLoggerAction(() =>
                {
                    if (BlockView is InstructionBlockView)
                    {
                        Instruction block = (BlockView as InstructionBlockView).Instruction;
                        AnalyticsLogger.Instance.AdobeLogger.tracker.Programming.BlockRemove(
                            block.InstructionTypeDefinition.InstructionType.ToString());
                        if (block.Parameter != null)
                        {
                            AnalyticsLogger.Instance.AdobeLogger.tracker.Programming.BlockRemove(
                                block.Parameter.Type.ToString());

                        }
                    }
                    else if (BlockView is ParameterBlockView)
                    {
                        AnalyticsLogger.Instance.AdobeLogger.tracker.Programming.BlockRemove(
                           (BlockView as ParameterBlockView).Parameter.ParameterTypeDefinition.ParameterType.ToString());
                    }
                    else if (BlockView is CommentBlockView)
                    {
                        AnalyticsLogger.Instance.AdobeLogger.tracker.Programming.BlockRemove(
                            "Comment");
                    }
                });
			}


			// Physics is turned off on every end, including drags that never began because of an
			// animation.
			CanvasContentSizeManager.Instance.EnablePhysicsSimulation(false);
		}

		/// <summary>
		///  Stop the execution of the view if it's a triggering block (or a child block of a triggering view)
		/// </summary>
		private void HaltInstructionExecutionForDraggedStrip()
		{
			if (BlockView is InstructionBlockView)
			{
				// Starts from the instruction on the parent InstructionView, then walks to the end
				// of the strip.
				Instruction instruction = BlockView.transform.parent.GetComponent<InstructionView>().InstructionBlockView.Instruction;
				while (instruction != null)
				{
					NotificationCenter.Instance.OnExecutionWasStoppedForStrip(new NotificationCenter.ExecutionStoppedForStripEventArgs(instruction));
					instruction = instruction.NextInstruction as Instruction;
				}
			}

		}

        /// <summary>
        /// Set collider states to enables (of disabled) depending on if we are dragging the strip or not.
        /// </summary>
		public void SetColliderToDragState(bool dragState){
			ParameterBlockView parameterBlockView = BlockView as ParameterBlockView;
			if (parameterBlockView && parameterBlockView.TopCollider)
			{
				// A parameter already attached to an instruction keeps its top collider off while
				// dragged.
				if (parameterBlockView.Parameter.Instruction == null) {
					parameterBlockView.TopCollider.enabled = dragState;
				} else {
					parameterBlockView.TopCollider.enabled = false;
				}
			}

			LoopBlockView loopBlockView = BlockView as LoopBlockView;
			if (loopBlockView)
			{
				LoopInstruction loop = loopBlockView.Instruction as LoopInstruction; 
				if (!loop.IsEmpty ()) {
					loop.LeftMostInstructionInsideLoop.View.DragAndDrop.SetColliderToDragState (dragState);
				}

				if (loopBlockView.InnerCollider)
				{ // the inner collider only exists when the loop is empty, otherwise there is another block in there which can enable the sensors.(it is hidden by instructions so it does not have to be activated, since the insert collider covers all the blocks in the view)
					if(loopBlockView.Instruction.IsFirstInstructionInStrip () && loop.IsEmpty()){          
						loopBlockView.InnerCollider.enabled = dragState;
					} else{
						loopBlockView.InnerCollider.enabled = false;
					}
				}
			}

			

			InstructionBlockView instructionBlockView = BlockView as InstructionBlockView;
			if (instructionBlockView)
			{
				if (instructionBlockView.LeftCollider)
				{
					// Only open ends of a strip outside loops take side colliders; inner joints
					// stay off.
					if(instructionBlockView.Instruction.IsFirstInstructionInStrip() && !instructionBlockView.Instruction.IsInsideLoop()){
						instructionBlockView.LeftCollider.enabled = dragState;
					} else{
						instructionBlockView.LeftCollider.enabled = false;
					}
				}
				if (instructionBlockView.RightCollider)
				{
					if(instructionBlockView.Instruction.IsLastInstructionInStrip() && !instructionBlockView.Instruction.IsInsideLoop()){
						instructionBlockView.RightCollider.enabled = dragState;
					} else{
						instructionBlockView.RightCollider.enabled = false;
					}
				}

                if (instructionBlockView.Instruction.Parameter != null)
                {
                    instructionBlockView.Instruction.Parameter.View.DragAndDrop.SetColliderToDragState(dragState);
                }
                    // Go through the whole strip and deactivate them
                    if (!instructionBlockView.Instruction.IsLastInstructionInStrip())
				{
					instructionBlockView.Instruction.NextInstruction.View.
						DragAndDrop.SetColliderToDragState(dragState);
				}
			}
		}
	}
}
