/*
 * Models one block of a visual program as a node in a doubly linked strip. Each instruction holds
 * next and previous links, an optional parameter, a hardware port, a mode string and, when it is
 * the first block inside a loop, that loop. Links are always rewired through
 * ChangeNextInstruction, which updates both sides by calling ChangePreviousInstruction. The Change
 * methods notify state listeners, while port, mode and execution changes notify instruction
 * listeners. The snap checks walk the strip with the leftmost and rightmost helpers to decide
 * which joins are allowed, and ToJson writes the block's type, mode, port and parameter.
 */
using System;
using System.Collections.Generic;
using Hardware;
using Managers;
using Messaging;
using Newtonsoft.Json;
using UnityEngine;
using Views;
using LEGO.Tracking.Interfaces;

namespace Model
{
	public class Instruction : IInstruction
	{
		/// <summary>
		/// Key that a StartOnKeyPress block reacts to in OnKeyboardKeyPressed. It is written to
		/// JSON only for that type.
		/// </summary>
		public  string 				OnKeyCharacter	 = "A";

		private IInstruction		nextInstruction;
		private IInstruction		previousInstruction;
		/// <summary>
		/// Held by the leftmost block of a strip placed inside a loop. IsInsideLoop reaches it
		/// through GetLeftMostInstructionInStrip.
		/// </summary>
		private LoopInstruction		containingLoopInstruction;
		private IParameter			parameter;

		private HardwarePort		port;

		/// <summary>
		/// Cycle used by ToggleModes. It stays null for types without modes, and ToggleModes then
		/// does nothing.
		/// </summary>
		public string[]				Modes;
		private string				mode			 = "";
		/// <summary>
		/// Position in Modes used by ToggleModes. It starts at 0, which matches the default mode
		/// CreateInstruction sets for each modal type.
		/// </summary>
		private int					currentModeIndex;

		private List<IInstructionListener>  InstructionListeners   		= new List<IInstructionListener>();
		private List<IInstructionStateListener> InstructionStateListeners 	= new List<IInstructionStateListener>();
		/// <summary>
		/// Executions currently running this block. AddExecutor and RemoveExecutor lock this list,
		/// and IsExecuting reads its count.
		/// </summary>
		private List<Execution.Execution> currentExecutors 				= new List<Execution.Execution>();

		public void RegisterInstructionListener (IInstructionListener listener)
		{
			this.InstructionListeners.Add (listener);
		}


		public void UnregisterInstructionListener (IInstructionListener listener)
		{
			this.InstructionListeners.Remove (listener);
		}


		public void RegisterInstructionStateListener (IInstructionStateListener listener)
		{
			this.InstructionStateListeners.Add (listener);
		}


		public void UnregisterInstructionStateListener (IInstructionStateListener listener)
		{
			this.InstructionStateListeners.Remove (listener);
		}


		public string Name
		{
			get
			{
				return this.InstructionTypeDefinition.DisplayNameEnglish;
			}
		}


		public InstructionBlockView 	View 						{ get; set; }


		public InstructionTypeDefinition InstructionTypeDefinition 	{ get; set; }



		public Instruction(InstructionTypeDefinition instructionTypeDefinition)
		{
			this.InstructionTypeDefinition = instructionTypeDefinition;
		}


		public IInstruction NextInstruction
		{
		    get
		    {
				return this.nextInstruction;
			}
		}


		/// <summary>
		/// Inserts value, together with the strip to its right, directly after this block. Example:
		/// with strips A-B and X-Y, A.ChangeNextInstruction(X) yields A-X-Y-B. Passing null only
		/// cuts the link and clears the old next block's back link.
		/// </summary>
		public void ChangeNextInstruction(IInstruction value)
		{
			if (value != null)
			{
				if (value.PreviousInstruction != null)
				{
					// Cutting value away from its old predecessor clears value's back link first,
					// so value arrives unattached.
					value.PreviousInstruction.ChangeNextInstruction(null);
				}

				if (this.nextInstruction != null)
				{
					this.nextInstruction.ChangePreviousInstruction(null);
					// This runs while nextInstruction still holds the old follower, which is
					// reattached to the rightmost block of value's strip. The old follower's back
					// link was cleared just above, so this recursive call does not cut anything
					// else.
					value.GetRightMostInstructionInStrip().ChangeNextInstruction(this.nextInstruction);
				}

				value.ChangePreviousInstruction(this);
			}
			else if (this.nextInstruction != null)
			{
				this.nextInstruction.ChangePreviousInstruction(null);
			}

			this.nextInstruction = value;

			// A strip inside a loop changed, so the loop is told through the leftmost block, which
			// holds the loop link.
			if (IsInsideLoop())
			{
				GetLeftMostInstructionInStrip().ContainingLoopInstruction.InnerInstructionsChanged();
			}
		}


		public IInstruction PreviousInstruction
		{
			get
			{
				return this.previousInstruction;
			}
		}


		/// <summary>
		/// Listeners hear a loss only when an existing link is set to null. They hear a gain on
		/// every non-null assignment, including a swap from one block to another.
		/// </summary>
		public void ChangePreviousInstruction(IInstruction value)
		{
			if (this.previousInstruction != null && value == null)
			{
				foreach (IInstructionStateListener listener in this.InstructionStateListeners)
				{
					listener.InstructionDidLoosePreviousInstruction();
				}
			}

			this.previousInstruction = value;

			if (this.previousInstruction != null)
			{
				foreach (IInstructionStateListener listener in this.InstructionStateListeners)
				{
					listener.InstructionDidGainPreviousInstruction();
				}
			}
		}


		public LoopInstruction ContainingLoopInstruction
		{
			get
			{
				return this.containingLoopInstruction;
			}
		}


		/// <summary>
		/// Follows the same notification rule as ChangePreviousInstruction.
		/// </summary>
		public void ChangeContainingLoopInstruction(LoopInstruction value)
		{
			if (this.containingLoopInstruction != null && value == null)
			{
				foreach (IInstructionStateListener listener in this.InstructionStateListeners)
				{
					listener.InstructionDidLooseContainingLoopInstruction();
				}
			}

			this.containingLoopInstruction = value;

			if (this.containingLoopInstruction != null)
			{
				foreach (IInstructionStateListener listener in this.InstructionStateListeners)
				{
					listener.InstructionDidGainContainingLoopInstruction();
				}
			}
		}


		public IParameter Parameter
		{
			get
			{
				return this.parameter;
			}
		}


		/// <summary>
		/// Attaching a parameter binds it to this block and overwrites its format with the type
		/// definition's format. This assumes the definition has a ParameterFormatDefinition, which
		/// CanParameterSnapTo reports. Detaching resets the old parameter to String format and
		/// unbinds it.
		/// </summary>
		public void ChangeParameter(IParameter value)
		{
			if (value != null)
			{
				value.Instruction 		= this;
				value.ParameterFormat	= this.InstructionTypeDefinition.ParameterFormatDefinition.SupportedFormat;

				foreach (IInstructionStateListener listener in InstructionStateListeners)
				{
					listener.InstructionDidGainParameter(this);
				}
			}
			else
			{
				// A loop without a parameter may not keep a right neighbour (see
				// CanInstructionSnapTo). Removing the parameter from a loop therefore detaches
				// what follows it and tells that block's view.
				if (IsLoop())
				{
					if (NextInstruction != null && NextInstruction.View != null)
					{
						NextInstruction.View.DisconnectedFromLeftSideLoop();
					}
					ChangeNextInstruction(null);
				}

				if (this.parameter != null) 
				{
					this.parameter.ParameterFormat = ParameterFormat.String;
					this.parameter.Instruction = null;
				}

				// Iterating backward lets a listener unregister itself during the callback without
				// causing the next listener to be skipped.
				for (int idx = InstructionStateListeners.Count - 1; idx > -1; idx--)
				{
					InstructionStateListeners[idx].InstructionDidLooseParameter(this);
				}
			}

			this.parameter = value;
		}


		public bool IsFirstInstructionInStrip()
		{
			return PreviousInstruction == null;
		}

		public bool IsLastInstructionInStrip()
		{
			return NextInstruction == null;
		}

		public bool IsFirstInLoop()
		{
			// Only the leftmost inner block holds the loop link, so this is true just for that
			// block.
			return ContainingLoopInstruction != null;
		}

		public bool IsLastInLoop()
		{
			return IsLastInstructionInStrip() && IsInsideLoop();
		}

		public bool IsInsideLoop()
		{
			// Any block in a strip answers by asking the strip's leftmost block, because that
			// block alone carries the loop link.
			return GetLeftMostInstructionInStrip().IsFirstInLoop();
		}

		public bool IsLoop()
		{
			return InstructionTypeDefinition.InstructionType == InstructionType.Repeat;
		}


		// returns the instruction on the left side that can snap left around the given loop (there can only be one)
		public Instruction GetLeftMostLoopSnappable(LoopInstruction loop)
		{
			// Walks leftward from this block to the first block that passes CanSnapAroundWithLoop.
			// It returns null when no block qualifies.
			Instruction result = this;

			while (result != null && !result.CanSnapAroundWithLoop(loop))
			{
				result = result.PreviousInstruction as Instruction;
			}

			return result;
		}


		public Instruction GetLeftMostInstructionInStrip()
		{
			// Recursion depth grows with the number of blocks to the left.
			if (!IsFirstInstructionInStrip())
			{
				return PreviousInstruction.GetLeftMostInstructionInStrip();
			}
			else
			{
				return this;
			}
		}


		public IInstruction GetRightMostInstructionInStrip()
		{
			if (NextInstruction != null)
			{
				return NextInstruction.GetRightMostInstructionInStrip();
			}
			else
			{
				return this;
			}
		}


		/// <summary>
		/// Collects from this block rightward, not from the strip's start. Each loop reached after
		/// this block is followed by its inner blocks. Example: A-L-B, where L contains X, gives
		/// [A, L, X, B]. If this block is itself a loop, its inner blocks are not added.
		/// </summary>
		public List<IInstruction> GetAllInstructionsInStrip()
		{
			List<IInstruction> result = new List<IInstruction>();

			IInstruction instruction = this;
			result.Add(instruction);
			while (instruction.NextInstruction != null)
			{
				result.Add(instruction.NextInstruction);

				instruction = instruction.NextInstruction;
				LoopInstruction loop = instruction as LoopInstruction;
				if (loop != null)
				{
					result.AddRange(loop.GetInnerInstructions());
				}
			}

			return result;
		}


		/// <summary>
		/// Returns the first loop at or to the right of this block, or null. A block that is not an
		/// Instruction ends the walk.
		/// </summary>
		public LoopInstruction GetFirstRightAdjacentLoop()
		{
			Instruction result = this;
			while (result != null)
			{
				if (result.IsLoop())
				{
					return (result as LoopInstruction);
				}
				
				result = result.NextInstruction as Instruction;
			}

			return null;
		}


		/// <summary>
		/// Detaches from the left neighbour. If this block was the first inside a loop, it also
		/// empties that loop and drops the back link.
		/// </summary>
		public void DisconnectFromPrevious()
		{
			if (PreviousInstruction != null)
			{
				PreviousInstruction.ChangeNextInstruction(null);
			}

			if (ContainingLoopInstruction != null)
			{
				// The property setter also refreshes the loop's view through
				// InnerInstructionsChanged.
				ContainingLoopInstruction.LeftMostInstructionInsideLoop = null;
				ChangeContainingLoopInstruction(null);
			}
		}


		public bool CanParameterSnapTo()
		{
			return InstructionTypeDefinition.MayHaveParameter();
		}

		/// <summary>
		/// side names the side of this block where instruction would attach. For LeftSide,
		/// instruction would become the previous block; for RightSide, it would become the next
		/// block. Start-type blocks may only begin a strip, and a loop without a parameter may take
		/// nothing on its right.
		/// </summary>
		public bool CanInstructionSnapTo(Instruction instruction, InstructionSide side)
		{
			if (this == instruction)
			{
				return false;
			}
			else if (side == InstructionSide.LeftSide)
			{
				// already someone on the left
				if (PreviousInstruction != null)
				{
					return false;
				}

				//start can't cant have anything on the left side
				if(this.InstructionTypeDefinition.InstructionType == InstructionType.Start || this.InstructionTypeDefinition.InstructionType == InstructionType.StartOnMessage || this.InstructionTypeDefinition.InstructionType == InstructionType.StartOnKeyPress)
				{
					return false;
				}

				// already inside something
				if (IsInsideLoop())
				{
					return false;
				}

				// no parameter means it cant snap to the left of a loop
				if (instruction.IsLoop() && instruction.Parameter == null)
				{
					return false;
				}
			}

			if (side == InstructionSide.RightSide)
			{
				// Inserting a loop between this block and an existing follower requires the loop
				// to have a parameter and inner blocks.
				if (NextInstruction != null && instruction.IsLoop())
				{
					if (instruction.Parameter == null || (instruction as LoopInstruction).IsEmpty())
				    {
						return false;
					}
				}

				// Loops cannot be on the right side without parameters and containing instructions for now
				if (IsLoop() && Parameter == null)
				{
					return false;
				}

				// A strip inside a loop may not gain a loop, or a strip that contains one.
				if (IsInsideLoop())
				{
					if (instruction.IsLoop() || instruction.GetFirstRightAdjacentLoop() != null)
					{
						return false;
					}
				}

				if (instruction.InstructionTypeDefinition.InstructionType == InstructionType.Start || instruction.InstructionTypeDefinition.InstructionType == InstructionType.StartOnMessage || instruction.InstructionTypeDefinition.InstructionType == InstructionType.StartOnKeyPress)
				{
					return false;
				}
			}

			return true;
		}


		// can execute something on the left side here that loops around the given loop
		public bool CanSnapAroundWithLoop(LoopInstruction loop)
		{
			// To qualify, the block must be outside every loop and not a loop itself. The loop
			// must be empty, and the block must not be a start type. The block must also begin its
			// strip or follow a start-type block or a loop.
			if (IsInsideLoop())
			{
				return false;
			}

			if (IsLoop())
			{
				return false;
			}

			if (!loop.IsEmpty()) 
			{
				return false; // for now, there can only be one instruction executed inside a loop
			}

			if (this.InstructionTypeDefinition.InstructionType == InstructionType.Start || this.InstructionTypeDefinition.InstructionType == InstructionType.StartOnMessage || this.InstructionTypeDefinition.InstructionType == InstructionType.StartOnKeyPress)
			{
				return false;
			}

			if (PreviousInstruction != null 
				&& (PreviousInstruction as Instruction).InstructionTypeDefinition.InstructionType != InstructionType.Start
				&& (PreviousInstruction as Instruction).InstructionTypeDefinition.InstructionType != InstructionType.StartOnMessage
				&& (PreviousInstruction as Instruction).InstructionTypeDefinition.InstructionType != InstructionType.StartOnKeyPress
				&& (PreviousInstruction as Instruction).IsLoop() == false)
			{
				return false; // the instruction needs to become the new first instrution in the strip
			}

			// 	if there is a parameter, we assume the user knows what is going to be executed in the loop
			// otherwise let the user choose which to execute - only one loop can be without parameter per line for now
			if (loop.Parameter == null && GetFirstRightAdjacentLoop() != null)
			{
				return false;
			}

			return true;
		}
		
		/// <summary>
		/// Writes a property named "Instruction", so the caller must have a JSON object open. Mode
		/// is always written, even when empty; Port and Parameter are written only when set.
		/// </summary>
		public virtual void ToJson(JsonWriter writer)
		{
			writer.WritePropertyName("Instruction");
			writer.WriteStartObject();

			writer.WritePropertyName("InstructionType");
			writer.WriteValue((int)InstructionTypeDefinition.InstructionType);

			if(InstructionTypeDefinition.InstructionType == InstructionType.StartOnKeyPress)
			{
				writer.WritePropertyName ("InstructionOnKey");
				writer.WriteValue(OnKeyCharacter);
			}

			writer.WritePropertyName ("Mode");
			writer.WriteValue(mode);

			if (Port != null) 
			{
				writer.WritePropertyName ("Port");
				Port.ToJson(writer);
			}

			if (Parameter != null) 
			{
				((Parameter)Parameter).ToJson(writer);
			}

			writer.WriteEndObject();
		}
		

		public HardwarePort Port 
		{
			get 
			{
				return port;
			}
			// Listeners hear DidChangePort only when a non-null port changes. NotificationCenter
			// is told on every such change and on every assignment while the old port is null,
			// including null to null.
			set 
			{ 
				if (port != null) 
				{
					if (!port.Equals (value)) 
					{
						foreach (var instructionListener in InstructionListeners) 
						{
							instructionListener.DidChangePort (value);
						}
						NotificationCenter.Instance.OnPortChangeNotification (new NotificationCenter.PortChangeEventArgs (value));
					}
				} 
				else 
				{
					NotificationCenter.Instance.OnPortChangeNotification (new NotificationCenter.PortChangeEventArgs (value));
				}

				port = value;
			}
		}

		public string Mode
		{
			get
			{
				return mode;
			}
		}

		/// <summary>
		/// Listeners are told only when the new string differs from the old one.
		/// </summary>
		public void UpdateMode(string value)
		{
			var oldMode = mode;

			mode = value;

			if (oldMode != mode) 
			{
				foreach (var instructionListener in InstructionListeners) 
				{
					instructionListener.DidChangeMode (mode);
				}
			}
		}


		/// <summary>
		/// Advances cyclically through Modes. Example: with 3 modes, GetUpperBound(0) is 2, so
		/// index 2 wraps to 0 and index 1 moves to 2.
		/// </summary>
		public void ToggleModes()
		{
			if (Modes == null) 
			{
				return;
			}
			
			if (currentModeIndex == Modes.GetUpperBound(0))
			{
				currentModeIndex = 0;
				UpdateMode(Modes[currentModeIndex]);
			}
			else 
			{
				UpdateMode(Modes[++currentModeIndex]);
			}

			// The analytics action is queued on every toggle and reports the mode that is current
			// at that point.
			AnalyticsLogger.Instance.AddAdobeLoggerAction (() => {
				AnalyticsLogger.Instance.AdobeLogger.tracker.Programming.BlockModeChange (InstructionTypeDefinition.InstructionType.ToString (), Mode);
			});
		}


		/// <summary>
		/// Cycles the port through null, ports[0], and so on to the last port, then back to null.
		/// Example: with ports [P1, P2], the sequence is null, P1, P2, null.
		/// </summary>
		public void TogglePort()
		{
			List<HardwarePort> ports = HardwareAddressing.ListOfAllHardwarePortsForAddressingMode (InstructionTypeDefinition.SupportedHardwareAddressingMode);

			if (ports.Count == 0) 
			{
				Debug.LogError (string.Format ("Cannot toggle ports - no HardwarePorts for addressing mode {0}", this.InstructionTypeDefinition.SupportedHardwareAddressingMode));
				return;
			}

			if (this.Port == null) 
			{
				this.Port = ports [0];
			} 
			else if (Port.Equals (ports [ports.Count - 1])) 
			{
				this.Port = null;
			} 
			else 
			{
				// A port missing from the list gives an IndexOf result of -1, so the next port
				// becomes ports[0].
				int idx = ports.IndexOf (this.Port);
				this.Port = ports [idx + 1];
			}

			AnalyticsLogger.Instance.AddAdobeLoggerAction (() => {
				AnalyticsLogger.Instance.AdobeLogger.tracker.TrackCustom ("code.multihubAdressing", new Dictionary<string, object> {
					{"adress selected ", (Port == null) ? "None" : Port.ToString()}
				});
			});
		}

		/// <summary>
		/// Covers this block and every block to its right, including the inner blocks of loops
		/// collected by GetAllInstructionsInStrip.
		/// </summary>
		public bool IsStripExecuting()
		{
			foreach (Instruction instruction in GetAllInstructionsInStrip()) 
			{
				if (instruction.IsExecuting()) 
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// NotificationCenter hears of each added executor. Listeners hear
		/// InstructionDidBeginExecution only on the change from zero executors to one, so repeated
		/// runs do not re-signal.
		/// </summary>
		public void AddExecutor(Execution.Execution executor)
		{
			lock (currentExecutors)
			{
				int oldExecutorsCount = currentExecutors.Count;
				currentExecutors.Add (executor);
				// if the list of executors increased in size
				if (oldExecutorsCount < currentExecutors.Count)
				{
					NotificationCenter.Instance.OnInstructionExecutionWasStarted (EventArgs.Empty);
				}
				// if the instruction is now executing (no change in color if it already was executing)
				if (oldExecutorsCount == 0 && currentExecutors.Count > 0) 
				{
					foreach (var instructionListener in InstructionListeners) 
					{
						instructionListener.InstructionDidBeginExecution (this);
					}
				}
			}
		}

		/// <summary>
		/// The stopped notification fires only if the executor was in the list. Listeners hear
		/// InstructionDidEndExecution only when the last executor leaves.
		/// </summary>
		public void RemoveExecutor(Execution.Execution executor)
		{
			lock (currentExecutors)
			{
				int oldExecutorsCount = currentExecutors.Count;
				currentExecutors.Remove (executor);
				// if the list of executors decreased in size
				if (oldExecutorsCount > currentExecutors.Count)
				{
					NotificationCenter.Instance.OnInstructionExecutionWasStopped (EventArgs.Empty);
				}
				// if the instruction is done executing (no change in color until all executors have ended)
				if (oldExecutorsCount > 0 && currentExecutors.Count == 0) 
				{
					foreach (var instructionListener in InstructionListeners) 
					{
						instructionListener.InstructionDidEndExecution (this);
					}
				}
			}
		}

		public bool IsExecuting()
		{
			return currentExecutors.Count > 0;
		}
			
		/// <summary>
		/// Starts execution of the strip from this block when this is a StartOnKeyPress block and
		/// the pressed character matches OnKeyCharacter.
		/// </summary>
		public void OnKeyboardKeyPressed(string character)
		{
			if (this.InstructionTypeDefinition.InstructionType == InstructionType.StartOnKeyPress && character.Equals(OnKeyCharacter))
			{
				AppManager.Instance.ExecutionEngine.StartStripExecution(this);
			}
		}
	}
}
