/*
 * Defines the contracts for program instructions. An instruction sits in a strip linked through
 * previous and next neighbours, carries one parameter, a hardware port and a mode, and tracks the
 * executions running it. Two listener interfaces let observers follow execution start and end,
 * port and mode changes, and the gain or loss of a parameter, a previous instruction or a
 * containing loop. The enums classify instructions by category, type and strip side.
 */
using System.Collections.Generic;
using UnityEngine;
using Views;
using Hardware;

namespace Model 
{
	public interface IInstructionListener 
	{
		void InstructionDidBeginExecution(Instruction instruction);
		void InstructionDidEndExecution(Instruction instruction);
		void DidChangePort(HardwarePort port);
		void DidChangeMode(string mode);
	}
		
	public interface IInstructionStateListener
	{
		void InstructionDidLooseParameter(Instruction instruction);
		void InstructionDidGainParameter(Instruction instruction);
		void InstructionDidLoosePreviousInstruction();
		void InstructionDidGainPreviousInstruction();
        void InstructionDidLooseContainingLoopInstruction ();
        void InstructionDidGainContainingLoopInstruction ();
    }
		
	public interface IInstruction
	{
		void RegisterInstructionListener (IInstructionListener listener);
		void UnregisterInstructionListener (IInstructionListener listener);
		void RegisterInstructionStateListener (IInstructionStateListener listener);
		void UnregisterInstructionStateListener (IInstructionStateListener listener);

		InstructionBlockView View {get;set;}
        InstructionTypeDefinition InstructionTypeDefinition { get; set; }

        IInstruction PreviousInstruction { get; }
		void ChangePreviousInstruction (IInstruction value);

		IInstruction NextInstruction { get; }
		void ChangeNextInstruction (IInstruction value);

		/// <summary>
		/// The left-most lookup returns the concrete Instruction, whereas the right-most lookup and
		/// the full strip list return IInstruction.
		/// </summary>
		Instruction GetLeftMostInstructionInStrip();
		IInstruction GetRightMostInstructionInStrip();
		List<IInstruction> GetAllInstructionsInStrip();
		IParameter Parameter { get; }
		void ChangeParameter (IParameter value);

		HardwarePort Port { get; set; }
		string Mode { get; }
		void UpdateMode (string value);

		bool IsStripExecuting();
		void AddExecutor (Execution.Execution execution);
		void RemoveExecutor (Execution.Execution execution);
    }

    /// <summary>
    /// HardwareOutput is value 0, so it is the default category.
    /// </summary>
    public enum InstructionCategory
    {
        HardwareOutput,
        SmartDeviceOutput,
        Start,
        FlowControl,
    }

    /// <summary>
    /// Unknown comes first, so it is value 0 and default(InstructionType); no member has an
    /// explicit value, so inserting one shifts every later value wherever types are stored as
    /// numbers.
    /// </summary>
    public enum InstructionType
    {
        Unknown,
        // Start Instructions
        Start,
        // Hardware Instructions
        MotorPower,
        MotorOnFor,
        MotorOff,
        MotorThisWay,
        MotorThatWay,
        Light,
        PlaySound,
        Display,
        WaitFor,
        SendMessage,
        StartOnMessage,
        StartOnKeyPress,
        DisplayBackground,
        DisplayAdd,
        DisplayResize,
        Repeat,
    }

	public enum InstructionSide {
		LeftSide,
		RightSide
	}
}
