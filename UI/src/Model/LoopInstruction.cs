/*
 * A Repeat block that holds an inner strip through a pointer to that strip's leftmost block, whose
 * ContainingLoopInstruction points back to the loop. Setting the pointer refreshes the loop's
 * view. SnapInsideAsLeftmostInstruction updates both directions of that link, and
 * CanSnapInsideAsLeftmostInstruction decides whether a strip may go inside. ToJson writes the
 * inner strip as an array after the loop's parameter.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using Views;

namespace Model
{
    public class LoopInstruction : Instruction
    {
		private Instruction leftMostInstructionInsideLoop;


		public LoopInstruction(InstructionTypeDefinition instructionTypeDefinition) : base(instructionTypeDefinition)
		{
		}
		
		
		public Instruction LeftMostInstructionInsideLoop
		{
			get
			{
				return leftMostInstructionInsideLoop;
			}
			set
			{
				this.leftMostInstructionInsideLoop = value;

				InnerInstructionsChanged();
			}
		}


		public void InnerInstructionsChanged()
		{
			// The bool conversion of View skips the refresh when there is no view.
			if ((bool)View)
			{
				(View as LoopBlockView).OnInnerInstructionsChanged();
			}
		}


		public bool IsEmpty()
		{
			return (LeftMostInstructionInsideLoop == null);
		}


		/// <summary>
		/// Only a lone-headed strip may go inside: the block must not be a loop or a start type,
		/// must not already be in a loop or have a left neighbour, and its strip must contain no
		/// loop.
		/// </summary>
		public bool CanSnapInsideAsLeftMostInstruction(Instruction instruction)
		{
			if (instruction == this)
			{
				return false;
			}

			// for now, we don't allow loops nested in loops
			if (instruction.IsLoop())
			{
				return false;
			}

			if (instruction.InstructionTypeDefinition.InstructionType == InstructionType.Start || instruction.InstructionTypeDefinition.InstructionType == InstructionType.StartOnMessage || instruction.InstructionTypeDefinition.InstructionType == InstructionType.StartOnKeyPress)
			{
				return false;
			}

			if (instruction.IsInsideLoop())
			{
				return false;
			}

			if (instruction.PreviousInstruction != null)
			{
				return false;
			}

			if (instruction.GetFirstRightAdjacentLoop() != null)
			{
				return false;
			}

			return true;
		}


		/// <summary>
		/// The new strip goes in front of any existing inner strip. Example: a loop holding X-Y
		/// that receives A-B ends up holding A-B-X-Y. The old leftmost block drops its loop link
		/// first, so only the new leftmost block carries it.
		/// </summary>
		public void SnapInsideAsLeftmostInstruction(Instruction instruction)
		{
			if (LeftMostInstructionInsideLoop != null)
			{
				LeftMostInstructionInsideLoop.ChangeContainingLoopInstruction(null);

				instruction.GetRightMostInstructionInStrip().ChangeNextInstruction(LeftMostInstructionInsideLoop);
			}

			if (instruction.PreviousInstruction != null)
			{
				instruction.PreviousInstruction.ChangeNextInstruction(null);
			}
			// The setter refreshes the view before the new block's back link is set on the next
			// line.
			LeftMostInstructionInsideLoop = instruction;
			instruction.ChangeContainingLoopInstruction(this);
		}

		public List<IInstruction> GetInnerInstructions()
		{
			List<IInstruction> result = new List<IInstruction>();

			// Follows next links from the leftmost inner block to the end of the inner strip, and
			// returns an empty list for an empty loop.
			for (IInstruction instruction = LeftMostInstructionInsideLoop; instruction != null; instruction = instruction.NextInstruction)
			{
				result.Add(instruction);
			}

			return result;
		}

		/// <summary>
		/// Unlike the base method, this writes neither Mode nor Port. Each inner block is wrapped
		/// in its own object because the block's ToJson writes a property name. The result has the
		/// shape {"Instruction":{..., "Loop Inner Instructions":[{"Instruction":{...}}]}}.
		/// </summary>
		public override void ToJson(JsonWriter writer)
		{
			writer.WritePropertyName("Instruction");
			writer.WriteStartObject();
			writer.WritePropertyName("InstructionType");
			writer.WriteValue((int)InstructionTypeDefinition.InstructionType);

			if (Parameter != null) 
			{
				((Parameter)Parameter).ToJson(writer);
			}

			if(LeftMostInstructionInsideLoop != null )
			{
				writer.WritePropertyName ("Loop Inner Instructions");
				writer.WriteStartArray();
				for(Instruction instruc = LeftMostInstructionInsideLoop as Instruction; instruc != null; instruc = instruc.NextInstruction as Instruction)
				{
					writer.WriteStartObject();
					instruc.ToJson(writer);
					writer.WriteEndObject();
				}
				writer.WriteEndArray();
			}
			
			writer.WriteEndObject();
		}
    }
}
