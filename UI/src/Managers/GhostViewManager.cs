/*
 * Places the placeholder "ghost" of a dragged block for each kind of snap: inside a loop, around a
 * strip, left, right or below. It shifts neighbouring instruction views to make room and records
 * the neighbours in viewToValidate.Snap. ResetGhostState uses those recorded neighbours to undo
 * the shifts and resize the affected loops, then clears them. CreateOrReuseGhost calls it whenever
 * a ghost already exists, so each Create call first undoes the previous placement. RemoveGhost
 * hides the ghost's images and clears the ghost and the validated candidate.
 */
using Model;
using UnityEngine;
using UnityEngine.UI;
using Views;

namespace Managers
{
    public class GhostViewManager : Manager
    {
        public override void Initialize() { }

        /// <summary>
        /// The ghost goes at the loop's inner attach point, and the loop is resized to make room
        /// for the dragged instruction. A non-empty loop body is shifted right by the dragged
        /// block's visual width and becomes the right neighbour, with the loop as the left
        /// neighbour.
        /// </summary>
        public void CreateInsideGhost(LoopInstruction loopToSnapInto, BlockView viewToValidate)
        {
            CreateOrReuseGhost(viewToValidate);

            viewToValidate.Snap.Ghost.transform.position = ((loopToSnapInto.View as LoopBlockView).InnerAttachPoint.position);

            //Make place for the incoming instruction. This will push / readjust the loop width:
            if (!loopToSnapInto.IsEmpty())
                (loopToSnapInto.View as LoopBlockView).SetSizeFromStrip((viewToValidate as InstructionBlockView).Instruction, loopToSnapInto.LeftMostInstructionInsideLoop);
            else
                (loopToSnapInto.View as LoopBlockView).SetSizeFromStrip((viewToValidate as InstructionBlockView).Instruction);

            //Basically move the whole strip inside the loop further right by the specified amount, to give room from the ghost instruction:
            if (!loopToSnapInto.IsEmpty())
            {
                var vp = loopToSnapInto.LeftMostInstructionInsideLoop.View;
               
                vp.SetPositionAndAnimate((viewToValidate.Snap.Ghost.transform.position + ViewManager.TranslateVectorToCanvasVector(Vector3.right * viewToValidate.TotalVisualSizeX())));
                viewToValidate.Snap.RightInstruction = vp.Instruction;
                viewToValidate.Snap.LeftInstruction = loopToSnapInto;
            }
            else
            {
                viewToValidate.Snap.LeftInstruction = loopToSnapInto;
                viewToValidate.Snap.RightInstruction = null;
            }
        }

        /// <summary>
        /// Wraps the dragged loop around the strip that starts at firstLeftSnappableInStrip. The
        /// ghost sits one left-bar width before that strip. The neighbour on the left becomes
        /// LeftInstruction, and the first loop to the right becomes RightInstruction.
        /// </summary>
        public void CreateLoopAroundGhost(Instruction firstLeftSnappableInStrip, BlockView viewToValidate)
        {

            CreateOrReuseGhost(viewToValidate);

            var leftInstruction = firstLeftSnappableInStrip.PreviousInstruction as Instruction;
            var rightInstruction = firstLeftSnappableInStrip.GetFirstRightAdjacentLoop();
            
            var leftBarOffset = (viewToValidate as LoopBlockView).LoopLeftSideBarWidthVector;
            var rightBarOffset = (viewToValidate as LoopBlockView).LoopRightSideBarWidthVector;

            (viewToValidate as LoopBlockView).SetSizeFromStrip(firstLeftSnappableInStrip);

            viewToValidate.Snap.Ghost.transform.position = firstLeftSnappableInStrip.View.Transform().position - leftBarOffset;

            // The left strip moves left and the wrapped strip moves right, each by the left bar
            // width, opening a gap for the bar. ResetGhostState reverses both moves.
            if (leftInstruction != null)
            {
                //push left instruction further left
                leftInstruction.GetLeftMostInstructionInStrip().View.SetPositionAndAnimate(leftInstruction.GetLeftMostInstructionInStrip().View.Position() - leftBarOffset);
                firstLeftSnappableInStrip.View.SetPositionAndAnimate(firstLeftSnappableInStrip.View.Position() + leftBarOffset);
            }

            if (rightInstruction != null)
            {
                //push right neighbour /(whole strip until we reach the next loop) further right to make place for the left sidebar
                rightInstruction.View.SetPositionAndAnimate(rightInstruction.View.Position() + rightBarOffset);

                //if more instructions fellow our loop, move them right accordingly
                if ((viewToValidate as LoopBlockView).Instruction.NextInstruction != null)
                    rightInstruction.View.SetPositionAndAnimate(rightInstruction.View.Position() + ViewManager.TranslateVectorToCanvasVector(Vector3.right * (viewToValidate as LoopBlockView).Instruction.NextInstruction.View.TotalVisualSizeX()));
            }

            // A non-null InsideInstruction marks this placement for ResetGhostState, which takes
            // the loop-around undo path.
            viewToValidate.Snap.LeftInstruction = leftInstruction;
            viewToValidate.Snap.RightInstruction = rightInstruction;
            viewToValidate.Snap.InsideInstruction = firstLeftSnappableInStrip;

        }

        /// <summary>
        /// Places the ghost one block width before the neighbour; no view is moved, so reset has
        /// nothing to move back.
        /// </summary>
        public void CreateLeftGhost(Instruction instructionToBeLeftOf, BlockView viewToValidate)
        {
            CreateOrReuseGhost(viewToValidate);

            //Position before neighbour
            viewToValidate.Snap.Ghost.transform.position = instructionToBeLeftOf.View.Position() - (ViewManager.TranslateVectorToCanvasVector(Vector3.right * viewToValidate.TotalVisualSizeX()));

            viewToValidate.Snap.LeftInstruction = null;
            viewToValidate.Snap.RightInstruction = instructionToBeLeftOf;
        }

        /// <summary>
        /// If the neighbour's strip starts a loop body, the containing loop is resized to include
        /// the dragged instruction. Any following instruction is pushed right by the dragged
        /// block's width and becomes the right neighbour.
        /// </summary>
        public void CreateRightGhost(Instruction instructionToBeRightOf, BlockView viewToValidate)
        {
            CreateOrReuseGhost(viewToValidate);

            //Move the whole strip of instructions right if we drop close to an instruction inside a loop
            if (instructionToBeRightOf.GetLeftMostInstructionInStrip().IsFirstInLoop())
                (instructionToBeRightOf.GetLeftMostInstructionInStrip().ContainingLoopInstruction.View as LoopBlockView).SetSizeFromStrip(instructionToBeRightOf.GetLeftMostInstructionInStrip(), (viewToValidate as InstructionBlockView).Instruction);

            //Make place for the incoming instruction. This will push / readjust the loop width:

            if (instructionToBeRightOf.NextInstruction != null)
            {
                instructionToBeRightOf.NextInstruction.View.SetPositionAndAnimate(instructionToBeRightOf.NextInstruction.View.Position() + (ViewManager.TranslateVectorToCanvasVector(Vector3.right * viewToValidate.TotalVisualSizeX())));
                viewToValidate.Snap.RightInstruction = instructionToBeRightOf.NextInstruction;
            } else
                viewToValidate.Snap.RightInstruction = null;

            viewToValidate.Snap.Ghost.transform.position =  instructionToBeRightOf.View.RightAttachPoint.position;
            viewToValidate.Snap.LeftInstruction = instructionToBeRightOf;
            }

        /// <summary>
        /// Attaches below the validated candidate; only TopInstruction is recorded, and no view is
        /// shifted.
        /// </summary>
        public void CreateBottomGhost(BlockView viewToValidate)
        {
            CreateOrReuseGhost(viewToValidate);

            viewToValidate.Snap.Ghost.transform.position = viewToValidate.Snap.CurrentlyValidatedCandidate.View.BottomAttachPoint.position;

            viewToValidate.Snap.LeftInstruction = null;
            viewToValidate.Snap.RightInstruction = null;
            viewToValidate.Snap.TopInstruction = viewToValidate.Snap.CurrentlyValidatedCandidate;
        }

        /// <summary>
        /// Reuses an existing ghost after undoing its previous placement and view shifts, then
        /// makes all its images visible.
        /// </summary>
        private void CreateOrReuseGhost(BlockView viewToValidate)
        {
            if (!viewToValidate.Snap.Ghost)
                viewToValidate.Snap.Ghost = viewToValidate.GetGhostRepresentation();
            else
                ResetGhostState(true, viewToValidate);

            foreach (Image img in viewToValidate.Snap.Ghost.GetComponentsInChildren<Image>())
                img.enabled = true;
        }

        /// <summary>
        /// Hides the ghost rather than destroying it, then clears the ghost, the snap rule and the
        /// validated candidate.
        /// </summary>
        public void RemoveGhost(bool resetGhostPositions, BlockView viewToValidate)
        {
            if (viewToValidate.Ghost)
            {
                ResetGhostState(resetGhostPositions, viewToValidate);

                foreach (Image img in viewToValidate.Ghost.GetComponentsInChildren<Image>())
                    img.enabled = false;
           
                viewToValidate.Snap.Ghost = null;
            viewToValidate.Snap.CurrentlyValidatedSnapRule = SnapRule.None;
            viewToValidate.Snap.ChangeValidatedCandidate(null);
            }
        }

        /// <summary>
        /// Will reset the ghost to allow placement at a different place.
        /// </summary>
        public void ResetGhostState(bool resetRightViewPosition, BlockView viewToValidate)
        {
            
            // Loop-around case: undoes both left-bar shifts, snaps the right neighbour back to its
            // previous instruction's right attach point, and resizes the dragged loop with a null
            // strip.
            if (viewToValidate.Snap.InsideInstruction != null)
            {
                if (viewToValidate.Snap.LeftInstruction != null)
                {
                    if (resetRightViewPosition)
                    {
                        (viewToValidate.Snap.LeftInstruction.GetLeftMostInstructionInStrip().View as InstructionBlockView).SetPositionAndAnimate(viewToValidate.Snap.LeftInstruction.GetLeftMostInstructionInStrip().View.Position() + (viewToValidate as LoopBlockView).LoopLeftSideBarWidthVector);
                        (viewToValidate.Snap.InsideInstruction.View as InstructionBlockView).SetPositionAndAnimate((viewToValidate.Snap.InsideInstruction.View.Position() + -(viewToValidate as LoopBlockView).LoopLeftSideBarWidthVector));
                    }
                }

                if (viewToValidate.Snap.RightInstruction != null)
                {
                    
                    if (resetRightViewPosition)
                    {
                        var vp = viewToValidate.Snap.RightInstruction.View;
                        vp.SetPositionAndAnimate(viewToValidate.Snap.RightInstruction.PreviousInstruction.View.RightAttachPoint.position);
                    }
                }

                if (resetRightViewPosition && viewToValidate is LoopBlockView)
                    (viewToValidate as LoopBlockView).SetSizeFromStrip(null);
            }
            else
            {
                // When the left neighbour is a loop and the right one is inside a loop, the
                // placement was inside the loop, so the right view returns to the loop's inner
                // attach point. Otherwise it returns to the left neighbour's right attach point.
                if (viewToValidate.Snap.RightInstruction != null && viewToValidate.Snap.LeftInstruction != null)
                {
                    if ((viewToValidate.Snap.LeftInstruction as Instruction).IsLoop() && (viewToValidate.Snap.RightInstruction as Instruction).IsInsideLoop())
                    {
                        if (resetRightViewPosition)
                        {
                            viewToValidate.Snap.RightInstruction.View.SetPositionAndAnimate((viewToValidate.Snap.LeftInstruction.View as LoopBlockView).InnerAttachPoint.position);
                        }
                    } else
                    {
                        if (resetRightViewPosition)
                        {
                            viewToValidate.Snap.RightInstruction.View.SetPositionAndAnimate(viewToValidate.Snap.LeftInstruction.View.RightAttachPoint.position);
                        }
                    }
                }

                // Resizes the loops affected on the left without the dragged instruction. A loop
                // left neighbour is sized from its inner strip, or with null when that strip is
                // empty.
                if (viewToValidate.Snap.LeftInstruction != null & resetRightViewPosition)
                {
                    if (viewToValidate.Snap.LeftInstruction.GetLeftMostInstructionInStrip().IsFirstInLoop())
                        (viewToValidate.Snap.LeftInstruction.GetLeftMostInstructionInStrip().ContainingLoopInstruction.View as LoopBlockView).SetSizeFromStrip((viewToValidate.Snap.LeftInstruction as Instruction).GetLeftMostInstructionInStrip());

                    if (viewToValidate.Snap.LeftInstruction is LoopInstruction)
                        if ((viewToValidate.Snap.LeftInstruction as LoopInstruction).LeftMostInstructionInsideLoop != null)
                            (viewToValidate.Snap.LeftInstruction.View as LoopBlockView).SetSizeFromStrip((viewToValidate.Snap.LeftInstruction as LoopInstruction).LeftMostInstructionInsideLoop);
                        else
                            (viewToValidate.Snap.LeftInstruction.View as LoopBlockView).SetSizeFromStrip(null);

                }
            }
            // With resetRightViewPosition false, only these references are cleared and the views
            // stay where they are.
            viewToValidate.Snap.LeftInstruction = null;
            viewToValidate.Snap.RightInstruction = null;
            viewToValidate.Snap.InsideInstruction = null;
        }

    }
}
