using static UI.Snap;
using UnityEngine;
using Views;

namespace Managers
{
    public class SnapRuleManager : Manager
    {

        public static SnapRuleManager Instance;

        // Use this for initialization
        public override void Initialize()
        {
            Instance = this;
        }


        public void ForceSnapValidation()
        {
            Update();
        }

        void Update()
        {
            // only check for validation for the currently dragging blocks on palette or canvas
            foreach (var draggedView in ViewManager.CurrentlyDraggedViews)
            {
                if (draggedView.Snap != null)
                {
                    // if current dragged view doesn't have a validated candidate validate it
                    // We want to keep the same candidate as long as it is in range
                    if (draggedView.Snap.CurrentlyValidatedCandidate == null)
                    {
                        // Validate depending on the distance from block and candidate the snap candidate with highest priority
                        if (!ValidateLoopAround(draggedView) && !ValidateLoopInner(draggedView) && !ValidateLeft(draggedView) &&
                            !ValidateRight(draggedView) && !ValidateTop(draggedView))
                        {
                            if (draggedView.Snap.Ghost != null)
                            {
                                // before removing the ghost keep the ghost for animation later when it turns in normal block view
                                AppManager.Instance.GhostViewManager.RemoveGhost(true, draggedView);
                                GhostRuleDebugMessager("Removing Ghost");
                            }
                        }
                    }
                }
            }
        }

        private void GhostRuleDebugMessager(string message, bool error = false)
        {
#if SNAPRULES_DEBUG
            if (error)
                Debug.LogError(message);
            else
                Debug.Log(message);
#endif
        }

        private static int SortCollisionsBasedOnX(DynamicCollision a, DynamicCollision b)
        {
            return a.colliderTransform.position.x.CompareTo(b.colliderTransform.position.x);
        }

        private bool ValidateLoopAround(Views.BlockView draggedView)
        {
            //Make sure we check for the leftmost instruction collision, do this by sorting them in left to right order
            //by their x position
            draggedView.Snap.LoopAroundCandidates.Sort(SortCollisionsBasedOnX);
            foreach (var loopAroundSnapRule in draggedView.Snap.LoopAroundCandidates)
            {
                // Only show an instruction available to snap when it is not tagged as dragging
                // If the candidate view is still being dragged it means it is not yet snapped to the canvas
                if (!loopAroundSnapRule.Candidate.GetLeftMostInstructionInStrip().View.DragAndDrop.IsDragging)
                {
                    // Select the leftmost instruction to see where we should try to snap us first.
                    var instructionSnapTarget = loopAroundSnapRule.Candidate.GetLeftMostLoopSnappable((draggedView as InstructionBlockView).Instruction as Model.LoopInstruction);
                    if (instructionSnapTarget != null)
                    {
                        GhostRuleDebugMessager("Loop go around Instruction candidate " + instructionSnapTarget.Name);

                        // NO CANDIDATE AVAILABLE: GO AROUND LOOP
                        // Store snap rule and candidate
                        draggedView.Snap.CurrentlyValidatedSnapRule = SnapRule.Around;
                        draggedView.Snap.ChangeValidatedCandidate(loopAroundSnapRule.Candidate);
                        AppManager.Instance.GhostViewManager.CreateLoopAroundGhost(instructionSnapTarget, draggedView);
                        return true;
                    }
                }
            }
            return false;
        }

        private bool ValidateLoopInner(Views.BlockView draggedView)
        {
            //Make sure we check for the leftmost instruction collision, do this by sorting them in left to right order
            //by their x position
            draggedView.Snap.InsideSnapCandidates.Sort(SortCollisionsBasedOnX);
            foreach (var insideSnapRule in draggedView.Snap.InsideSnapCandidates)
            {
                // Only show an instruction available to snap when it is not tagged as dragging
                // If the candidate view is still being dragged it means it is not yet snapped to the canvas
                if (!insideSnapRule.Candidate.GetLeftMostInstructionInStrip().View.DragAndDrop.IsDragging)
                {
                    // Check if loop is instruction type and has empty instruction slot
                    if ((insideSnapRule.Candidate as Model.LoopInstruction).CanSnapInsideAsLeftMostInstruction((draggedView as InstructionBlockView).Instruction))
                    {
                        GhostRuleDebugMessager("snap inside loop " + draggedView.Snap.CurrentlyValidatedSnapRule + " " + insideSnapRule.Candidate.Name);

                        // NO CANDIDATE AVAILABLE: CREATE GHOST INSIDE LOOP
                        draggedView.Snap.CurrentlyValidatedSnapRule = SnapRule.Inside;
                        draggedView.Snap.ChangeValidatedCandidate(insideSnapRule.Candidate);
                        AppManager.Instance.GhostViewManager.CreateInsideGhost(insideSnapRule.Candidate as Model.LoopInstruction, draggedView);
                        return true;
                    }
                }
            }
            return false;
        }

        private bool ValidateLeft(Views.BlockView draggedView)
        {
            //Make sure we check for the leftmost instruction collision, do this by sorting them in left to right order
            //by their x position
            draggedView.Snap.LeftSnapCandidates.Sort(SortCollisionsBasedOnX);
            foreach (var leftSnapRule in draggedView.Snap.LeftSnapCandidates)
            {
                // Only show an instruction available to snap when it is not tagged as dragging
                // If the candidate view is still being dragged it means it is not yet snapped to the canvas
                if (!leftSnapRule.Candidate.GetLeftMostInstructionInStrip().View.DragAndDrop.IsDragging)
                {
                    // Check if can snap instruction to this candidate
                    if (leftSnapRule.Candidate.CanInstructionSnapTo((draggedView as InstructionBlockView).Instruction, Model.InstructionSide.RightSide))
                    {
                        GhostRuleDebugMessager("Create Ghost on right side of candidate " + leftSnapRule.Candidate.Name);

                        // NO CANDIDATE AVAILABLE: CREATE GHOST ON RIGHT
                        draggedView.Snap.CurrentlyValidatedSnapRule = SnapRule.Right;
                        draggedView.Snap.ChangeValidatedCandidate(leftSnapRule.Candidate);
                        AppManager.Instance.GhostViewManager.CreateRightGhost(leftSnapRule.Candidate, draggedView);
                        return true;
                    }
                }
            }
            return false;
        }

        private bool ValidateRight(Views.BlockView draggedView)
        {
            //Make sure we check for the leftmost instruction collision, do this by sorting them in left to right order
            //by their x position
            draggedView.Snap.RightSnapCandidates.Sort(SortCollisionsBasedOnX);
            foreach (var rightSnapRule in draggedView.Snap.RightSnapCandidates)
            {
                // Only show an instruction available to snap when it is not tagged as dragging
                // If the candidate view is still being dragged it means it is not yet snapped to the canvas
                if (!rightSnapRule.Candidate.GetLeftMostInstructionInStrip().View.DragAndDrop.IsDragging)
                {
                    // Check if can snap instruction to this candidate
                    var rightMostInstruction = (draggedView as InstructionBlockView).Instruction.GetRightMostInstructionInStrip() as Model.Instruction;
                    if (rightSnapRule.Candidate.CanInstructionSnapTo(rightMostInstruction, Model.InstructionSide.LeftSide))
                    {
                        GhostRuleDebugMessager("Create Ghost on left side of candidate");

                        // NO CANDIDATE AVAILABLE: CREATE GHOST ON LEFT
                        draggedView.Snap.CurrentlyValidatedSnapRule = SnapRule.Left;
                        draggedView.Snap.ChangeValidatedCandidate(rightSnapRule.Candidate);
                        AppManager.Instance.GhostViewManager.CreateLeftGhost(rightSnapRule.Candidate, draggedView);
                        return true;
                    }
                }
            }
            return false;
        }


        private bool ValidateTop(Views.BlockView draggedView)
        {
            //Make sure we check for the leftmost instruction collision, do this by sorting them in left to right order
            //by their x position
            draggedView.Snap.TopSnapCandidates.Sort(SortCollisionsBasedOnX);
            foreach (var topSnapRule in draggedView.Snap.TopSnapCandidates)
            {

                // Only show an instruction available to snap when it is not tagged as dragging
                // If the candidate view is still being dragged it means it is not yet snapped to the canvas
                if (!topSnapRule.Candidate.GetLeftMostInstructionInStrip().View.DragAndDrop.IsDragging)
                {
                    // Left and Right are both incapable of snapping
                    // Check if candidate is a parameter sinc we can do a below parameter snap
                    if (topSnapRule.Candidate.CanParameterSnapTo())
                    {
                        GhostRuleDebugMessager("Create Ghost Below of candidate");

                        // NO CANDIDATE AVAILABLE: CREATE GHOST BELOW OF INSTRUCTION
                        draggedView.Snap.CurrentlyValidatedSnapRule = SnapRule.Below;
                        draggedView.Snap.ChangeValidatedCandidate(topSnapRule.Candidate);

                        AppManager.Instance.GhostViewManager.CreateBottomGhost(draggedView);
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
