/*
 * Collects snap candidates for the BlockView on the same GameObject and, when that block is
 * dropped, connects it to the validated candidate. Collision handlers add and remove entries in
 * one candidate list per snap kind. Each change clears the validated candidate, which is then set
 * again through ChangeValidatedCandidate together with CurrentlyValidatedSnapRule. On drop,
 * SnapBasedOnCurrentlyValidatedViews picks an action by rule: the view moves with
 * SetPositionAndAnimate and the model change waits in AnimationCompletion. After that, all
 * candidate state is cleared and the ghost is removed. Setting the Left, Right, Inside or Top
 * instruction also moves the ghost container in the sibling order.
 */
using System;
using System.Collections.Generic;
using Managers;
using Model;
using Utils;
using Views;
using Views.Ghosts;
using UnityEngine;

namespace UI
{
    // Takes care of keeping a reference to every snap candidate and then, when the validate method is called,
    // snaps the dragged BlockView to the appropriate rule
    public class Snap : MonoBehaviour
    {
        /// <summary>
        /// Assigned in Start; every snap action here moves this view.
        /// </summary>
        private BlockView draggedView;

        // All views the BlockView we are attached to ie draggedView is snapped to, if any
        public List<BlockView> SnappingStrips = new List<BlockView>();

        // Current snap candidates, according to the last SnapRule check
        public List<DynamicCollision> TopSnapCandidates = new List<DynamicCollision>();
        /// <summary>
        /// Filled by SetInnerSnapCandidate, while InsideSnapCandidates below is filled by
        /// SetInsideSnapCandidate.
        /// </summary>
        public List<DynamicCollision> LoopAroundCandidates = new List<DynamicCollision>();
        public List<DynamicCollision> RightSnapCandidates = new List<DynamicCollision>();
        public List<DynamicCollision> InsideSnapCandidates = new List<DynamicCollision>();
        public List<DynamicCollision> LeftSnapCandidates = new List<DynamicCollision>();
        /// <summary>
        /// Read by ChangeValidatedCandidate and by the drop switch; set back to None after each
        /// drop.
        /// </summary>
        public SnapRule CurrentlyValidatedSnapRule = SnapRule.None;
        /// <summary>
        /// Its position is the animation target for Left and Around snaps.
        /// </summary>
        public GhostView Ghost;

        /// <summary>
        /// Backing fields for the properties below, whose setters also reorder the ghost container.
        /// </summary>
        private Model.IInstruction leftInstruction;
        private Model.IInstruction rightInstruction;
        private Model.IInstruction innerInstruction;
        private Model.IInstruction topInstruction;

        private Instruction currentlyValidatedCandidate;

        /// <summary>
        /// Moves the ghost container to the sibling index of the leftmost view in the instruction's
        /// strip, so the ghost is drawn at that strip's depth. A value that is not an Instruction,
        /// or whose strip has no view, changes nothing.
        /// </summary>
        private void SetGhostSiblingIndex(IInstruction toMimic)
        {
            Instruction instruction = toMimic as Instruction;
            if (instruction != null && instruction.GetLeftMostInstructionInStrip().View != null)
            {
                int index = instruction.GetLeftMostInstructionInStrip().View.Transform().GetSiblingIndex();
                ProgrammingCanvas.Instance.GhostContainer.transform.SetSiblingIndex(index);
            }
        }

        public Model.IInstruction LeftInstruction
        {
            get
            {
                return leftInstruction;
            }
            set
            {
                SetGhostSiblingIndex(value);
                leftInstruction = value;
            }
        }

        public Model.IInstruction RightInstruction
        {
            get
            {
                return rightInstruction;
            }
            set
            {
                SetGhostSiblingIndex(value);
                rightInstruction = value;
            }
        }

        public Model.IInstruction InsideInstruction
        {
            get
            {
                return innerInstruction;
            }
            set
            {
                SetGhostSiblingIndex(value);
                innerInstruction = value;
            }
        }

        public Model.IInstruction TopInstruction
        {
            get
            {
                return topInstruction;
            }
            set
            {
                SetGhostSiblingIndex(value);
                topInstruction = value;
            }
        }
        
        /// <summary>
        /// Read-only; change it only through ChangeValidatedCandidate, so that any parameter block
        /// pushed aside is restored.
        /// </summary>
        public Instruction CurrentlyValidatedCandidate{
            get
            {
                return this.currentlyValidatedCandidate;
            }
        }

        public void ChangeValidatedCandidate(Instruction candidate)
        {
            //if no other candidates won - set the last one to its old position
            if (this.currentlyValidatedCandidate != null && this.currentlyValidatedCandidate.Parameter != null)
            {
                // Puts the outgoing candidate's parameter block back at that candidate's bottom
                // attach point, undoing any earlier push.
                this.currentlyValidatedCandidate.Parameter.View.SetPositionAndAnimate(this.currentlyValidatedCandidate.View.BottomAttachPoint.position, 3);
            }

            this.currentlyValidatedCandidate = candidate;

            // Applies only to Below snaps, so the rule must be set before the candidate for the
            // push to happen. A null candidate only restores the old one.
            if (CurrentlyValidatedSnapRule == SnapRule.Below && this.currentlyValidatedCandidate != null && this.currentlyValidatedCandidate.Parameter != null)
            {
                // Moves the existing parameter by the block's height plus a share of the
                // parameter's height: heights 100 and 60 with a multiplier of 0.5 give 130 along
                // up, converted to a canvas vector.
                float heightDisplacement = this.currentlyValidatedCandidate.View.OwnVisualSizeY + this.currentlyValidatedCandidate.View.InstructionView.ParameterBlockView.OwnVisualSizeY * Consts.ParameterBlockPushOffsetMultiplier;
                this.currentlyValidatedCandidate.View.InstructionView.ParameterBlockView.SetPositionAndAnimate(this.currentlyValidatedCandidate.View.BottomAttachPoint.position + ViewManager.TranslateVectorToCanvasVector(Vector3.up * heightDisplacement), 3);
            }
        }
        
        // Event hooks
        private void Start()
        {
            draggedView = GetComponent<BlockView>();
        }
        #region registering validated candidates 

        // Called by SnapCollisionHandler when there's a hit on the kind of Collider we've attached
        public void SetTopSnapCandidate(Instruction candidate, Transform colliderTransform)
        {
            AddCandidateFromList(candidate, colliderTransform, TopSnapCandidates);
        }

        public void RemoveTopSnapCandidate(Instruction candidate)
        {
            RemoveCandidateFromList(candidate, TopSnapCandidates);
        }

        public void SetLeftSnapCandidate(Instruction candidate, Transform colliderTransform)
        {
            AddCandidateFromList(candidate, colliderTransform, LeftSnapCandidates);
        }

        public void RemoveLeftSnapCandidate(Instruction candidate)
        {
            RemoveCandidateFromList(candidate, LeftSnapCandidates);
        }

        public void SetInsideSnapCandidate(Instruction candidate, Transform colliderTransform)
        {
            AddCandidateFromList(candidate, colliderTransform, InsideSnapCandidates);
        }

        public void RemoveInsideSnapCandidate(Instruction candidate)
        {
            RemoveCandidateFromList(candidate, InsideSnapCandidates);
        }

        public void SetRightSnapCandidate(Instruction candidate, Transform colliderTransform)
        {
            AddCandidateFromList(candidate, colliderTransform, RightSnapCandidates);
        }

        public void RemoveRightSnapCandidateView(Instruction candidate)
        {
            RemoveCandidateFromList(candidate, RightSnapCandidates);
        }

        public void SetInnerSnapCandidate(Instruction candidate, Transform colliderTransform)
        {
            AddCandidateFromList(candidate, colliderTransform, LoopAroundCandidates);
        }

        public void RemoveInnerSnapCandidate(Instruction candidate)
        {
            RemoveCandidateFromList(candidate, LoopAroundCandidates);
        }
        #endregion

        #region list managment
        /// <summary>
        /// Pairs a candidate instruction with the collider transform that reported it.
        /// </summary>
        [Serializable]
        public class DynamicCollision
        {
            public Instruction Candidate;
            public Transform colliderTransform;

            public DynamicCollision(Instruction candidate, Transform colliderTransform)
            {
                Candidate = candidate;
                this.colliderTransform = colliderTransform;
            }
        }

        /// <summary>
        /// Duplicates are allowed. Any addition clears the validated candidate, so a new one must
        /// be chosen.
        /// </summary>
        private void AddCandidateFromList(Instruction candidate, Transform colliderTransform, List<DynamicCollision> list)
        {
            list.Add(new DynamicCollision(candidate, colliderTransform));
            ChangeValidatedCandidate(null);
        }

        /// <summary>
        /// Clears the validated candidate first, then removes only the first entry for that
        /// candidate.
        /// </summary>
        private void RemoveCandidateFromList(Instruction candidate, List<DynamicCollision> list)
        {
            ChangeValidatedCandidate(null);
            for (int i = 0; i < list.Count; i++)
            {
                if(list[i].Candidate == candidate)
                {
                    list.Remove(list[i]);
                    break;
                }
            }
        }

        #endregion

        #region The real hustle

        // The real thing. Called when the BlockView is dragged and dropped as we signaled before
        public BlockView FindCandidateOwner()
        {
            // Returns the candidate's view for parameter, instruction and loop blocks alike. Other
            // view types, or no candidate, give null.
            if (CurrentlyValidatedCandidate != null)
            {
                if (draggedView is ParameterBlockView)
                {
                    return this.CurrentlyValidatedCandidate.View;
                }
                if (draggedView is InstructionBlockView)
                {
                    return this.CurrentlyValidatedCandidate.View;
                }
                if (draggedView is LoopBlockView)
                {
                    return this.CurrentlyValidatedCandidate.View;
                }
            }
            return null;
        }

        public void SnapBasedOnCurrentlyValidatedViews()
        {
            // Forced snap validation to make sure we have a candidate
            if (FindCandidateOwner() == null)
            {
                SnapRuleManager.Instance.ForceSnapValidation();
            }

            // Removed first, so after this method membership shows only whether this drop snapped;
            // the ghost call below relies on that.
            SnappingStrips.Remove(draggedView);
            if (FindCandidateOwner() != null)
            {
                // The dragged view is added, and the default branch removes it again.
                SnappingStrips.Add(draggedView);

                // Each branch only starts the animation. The model link is made in
                // AnimationCompletion with values captured now, so the reset below does not affect
                // it.
                switch (CurrentlyValidatedSnapRule)
                {
                    case SnapRule.Inside:
                        // Expects the candidate to be a LoopInstruction.
                        SetToFirstLeftInLoop(this.CurrentlyValidatedCandidate as LoopInstruction);
                        break;
                    case SnapRule.Around:
                        // Uses the Inside, Left and Right instructions set during validation
                        // rather than the candidate.
                        SnapAroundWithLoop(this.InsideInstruction as Instruction, this.LeftInstruction as Instruction, this.RightInstruction as Instruction);
                        break;
                    case SnapRule.Left:
                        SetToPreviousOf(this.CurrentlyValidatedCandidate);
                        break;
                    case SnapRule.Right:
                        SetToNextOf(this.CurrentlyValidatedCandidate);
                        break;
                    case SnapRule.Below:
                        SetToParameterOf(this.CurrentlyValidatedCandidate);
                        break;

                    default:
                        this.SnappingStrips.Remove(draggedView);
                        Debug.LogError("Unable to snap based on snapping rule " + CurrentlyValidatedSnapRule);
                        break;
                }
            }

            // Runs after the branch has captured its targets. Its ChangeValidatedCandidate(null)
            // call restores any pushed parameter.
            this.ResetAllCandidateStates();
            // The ghost manager is told whether the view failed to snap.
            AppManager.Instance.GhostViewManager.RemoveGhost(!this.SnappingStrips.Contains(this.draggedView), this.draggedView);
            ViewManager.CurrentlyDraggedViews.Remove(this.draggedView);
        }

        private void ResetAllCandidateStates()
        {
            LeftSnapCandidates.Clear();
            RightSnapCandidates.Clear();
            TopSnapCandidates.Clear();
            LoopAroundCandidates.Clear();
            InsideSnapCandidates.Clear();
            ChangeValidatedCandidate(null);
            CurrentlyValidatedSnapRule = SnapRule.None;
        }

        // Sometimes we don't want to snap, rather just remove ourselves from a strip, when and if we are dragged
        public void DisconnectFromPrevious()
        {
            InstructionBlockView instructionView = draggedView as InstructionBlockView;
            if (instructionView != null)
            {
                instructionView.Instruction.DisconnectFromPrevious();
            }

            var pbv = draggedView as ParameterBlockView;
            // A parameter block is detached by setting its instruction's parameter to null.
            if (pbv != null && pbv.Parameter.Instruction != null)
            {
                pbv.Parameter.Instruction.ChangeParameter(null);
            }
        }

        #endregion

        #region Snapping facilities
        private void SetToNextOf(Instruction instructionToBeNextOf)
        {
            // Animates to the candidate's right attach point. The dragged instruction becomes the
            // candidate's next instruction when the animation ends.
            draggedView.SetPositionAndAnimate(instructionToBeNextOf.View.RightAttachPoint.position, 3);
            draggedView.AnimationCompletion = () => instructionToBeNextOf.ChangeNextInstruction(((InstructionBlockView)draggedView).Instruction);
        }

        private void SetToFirstLeftInLoop(LoopInstruction loopInstruction)
        {
            // Moves to the loop's inner attach point and becomes the leftmost instruction inside
            // the loop on completion.
            draggedView.SetPositionAndAnimate(((LoopBlockView)loopInstruction.View).InnerAttachPoint.position, 3);
            draggedView.AnimationCompletion = () => loopInstruction.SnapInsideAsLeftmostInstruction(((InstructionBlockView)draggedView).Instruction);
        }

        private void SnapAroundWithLoop(
            Instruction bePreviousOf, Instruction instructionToBePreviousAfterSnap = null,
            Instruction instructionToBeNextAfterSnap = null)
        {
            draggedView.SetPositionAndAnimate(Ghost.transform.position, 3);
            draggedView.AnimationCompletion = () =>
            {
                // A dragged loop wraps bePreviousOf inside itself, then is linked after the
                // previous instruction and before the next one. Any other block only places its
                // strip before bePreviousOf.
                if (draggedView is LoopBlockView)
                {
                    ((LoopInstruction) ((InstructionBlockView) draggedView).Instruction).SnapInsideAsLeftmostInstruction(
                                                                       bePreviousOf);
                    if (instructionToBePreviousAfterSnap != null)
                    {
                        instructionToBePreviousAfterSnap.ChangeNextInstruction
                            (((InstructionBlockView) draggedView).Instruction);
                    }

                    if (instructionToBeNextAfterSnap != null)
                    {
                        ((InstructionBlockView) draggedView).Instruction.GetRightMostInstructionInStrip().ChangeNextInstruction(
                                                             instructionToBeNextAfterSnap);
                    }
                }
                else
                {
                    ((InstructionBlockView) draggedView).Instruction.GetRightMostInstructionInStrip().ChangeNextInstruction(
                                                         bePreviousOf);
                }
            };
        }

        private void SetToPreviousOf(Instruction bePreviousOf)
        {
            this.draggedView.SetPositionAndAnimate(Ghost.transform.position, 3);
            // The rightmost instruction of the dragged strip is linked to the candidate, so the
            // whole dragged strip lands before it.
            draggedView.AnimationCompletion = () => ((InstructionBlockView)draggedView).Instruction.GetRightMostInstructionInStrip().ChangeNextInstruction(bePreviousOf);
        }

        private void SetToParameterOf(Instruction candidate)
        {
            draggedView.SetPositionAndAnimate(candidate.View.BottomAttachPoint.position, 3);
            // The candidate's current parameter is detached and destroyed at once, before the
            // animation, so only the dragged block remains when it finishes.
            if(candidate.Parameter != null){
                candidate.Parameter.DetachedAndDestroy();
            }

            draggedView.AnimationCompletion = () =>
            {
                // Logs an error when the candidate's parameter is already the dragged block, then
                // replaces it anyway.
                if (candidate.Parameter != null && candidate.Parameter.View == draggedView)
                {
                    Debug.LogError("Parameter trying to replace itself - Critical error - Data loss");
                }

                candidate.ChangeParameter(((ParameterBlockView)draggedView).Parameter);
            };
        }
        #endregion
    }
}
