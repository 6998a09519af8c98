/*
 * Represents one strip of instructions, headed by its InstructionBlockView. It sums the strip's
 * width, refreshes its ghosts, and lifts the strip, including loop contents and parameter blocks.
 * As the instruction's listener it mirrors execution highlighting, port changes and mode changes
 * onto the blocks. Assigning InstructionBlockView moves the listener registration to the new
 * block's instruction.
 */
using Hardware;
using Model;
using UnityEngine;

namespace Views
{
    public class InstructionView : MonoBehaviour, IInstructionView, IInstructionListener
    {
        protected InstructionBlockView instructionBlockView;
        public InstructionBlockView InstructionBlockView
        {
            get { return instructionBlockView; }
            set
            {
                // Unregistering from the old instruction first keeps this view listening to one
                // instruction at a time; assigning null only unregisters.
                if (instructionBlockView != null)
                {
                    instructionBlockView.Instruction.UnregisterInstructionListener(this);
                }

                instructionBlockView = value;

                if (instructionBlockView != null)
                {
                    instructionBlockView.Instruction.RegisterInstructionListener(this);
                }
            }
        }

        public ParameterBlockView ParameterBlockView { get; set; }

        public float TotalVisualSizeX()
        {
            // Width follows only NextInstruction links, so blocks inside a loop add nothing here.
            // A chain of widths 4, 2 and 3 gives 9.
            Instruction instruction = InstructionBlockView.Instruction;
            float totalSize = instruction.View.OwnVisualSizeX;
            while (instruction.NextInstruction != null)
            {
                instruction = instruction.NextInstruction as Instruction;
                totalSize += instruction.View.OwnVisualSizeX;
            }
            return totalSize;
        }

        public Ghosts.GhostView GetGhostRepresentation()
        {
            // The head's ghost is updated first, then every other block in the strip; the head's
            // ghost is returned.
            InstructionBlockView.UpdateGhostPosition();
            foreach (IInstruction instruction in InstructionBlockView.Instruction.GetAllInstructionsInStrip())
            {
                if (instruction.View != InstructionBlockView)
                {
                    instruction.View.UpdateGhostPosition();
                }
            }
            return InstructionBlockView.Ghost;
        }

        private void SetLiftup(Instruction instruction, bool lift)
        {
            instruction.View.SetLiftup(lift);

            // A parameter block is lifted and lowered together with its instruction.
            if (instruction.Parameter != null)
            {
                instruction.Parameter.View.SetLiftup(lift);
            }
        }

        public void LiftStrip(bool lift)
        {
            LiftUpRecursive(InstructionBlockView.Instruction, lift);
        }

        private void LiftUpRecursive(Instruction instruction, bool lift)
        {
            SetLiftup(instruction, lift);

            // Recursion covers a non-empty loop's contents first and then the following block; its
            // depth grows with the strip's length.
            if (instruction.IsLoop() && !(instruction as LoopInstruction).IsEmpty())
            {
                LiftUpRecursive((instruction as LoopInstruction).LeftMostInstructionInsideLoop, lift);
            }
            if (instruction.NextInstruction != null)
            {
                LiftUpRecursive(instruction.NextInstruction as Instruction, lift);
            }
        }

        public void InstructionDidBeginExecution(Instruction instruction)
        {
            if (this.InstructionBlockView != null)
            {
                this.InstructionBlockView.SetHighlight(true);
            }

            if (this.ParameterBlockView != null)
            {
                this.ParameterBlockView.SetHighlight(true);
            }
        }

        public void InstructionDidEndExecution(Instruction instruction)
        {
            if (this.InstructionBlockView != null)
            {
                this.InstructionBlockView.SetHighlight(false);
            }

            if (this.ParameterBlockView != null)
            {
                this.ParameterBlockView.SetHighlight(false);
            }
        }

        public void DidChangePort(HardwarePort port)
        {
            // Blocks without an addressing view ignore port changes. A null port hides the view
            // and notifies listeners with false; any other port is shown on the view.
            if (this.InstructionBlockView.HardwareAddressingView != null)
            {
                if (port == null)
                {
                    this.InstructionBlockView.HardwareAddressingView.gameObject.SetActive(false);
                    Messaging.NotificationCenter.Instance.OnHardwareAddressingViewChange(
                        new Messaging.NotificationCenter.HardwareAddressingViewChangeEventArgs(false)
                    );
                }
                else
                {
                    this.InstructionBlockView.HardwareAddressingView.Port = port;
                }
            }
        }

        /// <summary>
        /// Updates the Instruction Blocks Icon image when the Instruction Blocks
        /// mode is changed.
        /// </summary>
        /// <param name="mode"></param>
        public void DidChangeMode(string mode)
        {
            this.InstructionBlockView.UpdateIconImageFromMode(mode);
        }
    }
}
