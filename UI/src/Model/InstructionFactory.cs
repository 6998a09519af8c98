/*
 * A singleton that builds a table of InstructionTypeDefinitions on the first lookup and creates
 * instructions from those definitions. CreateInstruction looks up the definition and picks the
 * class: Repeat becomes a LoopInstruction, and every other type becomes a plain Instruction. It
 * then gives the four modal types their mode cycles and, when the definition allows it, attaches a
 * default parameter holding the format's default value. The private Add helpers differ only in the
 * category and addressing mode they pass, and they attach a default parameter whenever a format is
 * given.
 */
using System.Collections.Generic;
using Hardware;
using Model;
using UnityEngine;

namespace Model
{
    public class InstructionFactory
    {

		private static InstructionFactory instance;


		private InstructionFactory()
        {
        }


        public static InstructionFactory Instance 
        {
            get 
            { 
               	// The instance is created on the first access and reused afterwards.
               	if(instance == null) 
        		{
                	instance = new InstructionFactory();
        		}
        		
      			return instance;
            }
        }
        
        
        /// <summary>
        /// Null until the first CreateInstructionTypeDefinition call fills it.
        /// </summary>
        public Dictionary<InstructionType, InstructionTypeDefinition> InstructionTypeDefinitions;
        
        
		/// <summary>
		/// Returns the shared definition stored for the type, so repeated calls give the same
		/// object. An unknown type logs an error and returns null.
		/// </summary>
		public InstructionTypeDefinition CreateInstructionTypeDefinition(InstructionType instructionType)
		{
			if (InstructionTypeDefinitions == null)
			{
				InstructionTypeDefinitions = new Dictionary<InstructionType, InstructionTypeDefinition>();

				AddStartInstruction(InstructionType.Start);
				AddHardwareInstruction(InstructionType.MotorPower,          HardwareAddressing.Mode.ByPort, new ParameterFormatDefinition(ParameterFormat.NaturalInteger, "8"));
                AddHardwareInstruction(InstructionType.MotorOnFor,          HardwareAddressing.Mode.ByPort, new ParameterFormatDefinition(ParameterFormat.PositiveFloat, "1"));
                AddHardwareInstruction(InstructionType.MotorThisWay,        HardwareAddressing.Mode.ByPort, null);
                AddHardwareInstruction(InstructionType.MotorThatWay,        HardwareAddressing.Mode.ByPort, null);
                AddHardwareInstruction(InstructionType.MotorOff,            HardwareAddressing.Mode.ByPort, null);
                AddHardwareInstruction(InstructionType.Light,               HardwareAddressing.Mode.ByHub,  new ParameterFormatDefinition(ParameterFormat.NaturalInteger, "1"));
				AddFlowControlInstruction(InstructionType.WaitFor,          new ParameterFormatDefinition(ParameterFormat.PositiveFloat, "1"));
				AddFlowControlInstruction(InstructionType.SendMessage,      new ParameterFormatDefinition(ParameterFormat.String, "abc"));
				AddStartOnFlowInstruction(InstructionType.StartOnMessage,   new ParameterFormatDefinition(ParameterFormat.String, "abc"));
				AddStartOnFlowInstruction(InstructionType.StartOnKeyPress,  null);
				AddSoftDeviceInstruction(InstructionType.Display,           new ParameterFormatDefinition(ParameterFormat.String, "123"));
                AddSoftDeviceInstruction(InstructionType.PlaySound,         new ParameterFormatDefinition(ParameterFormat.LetterAndNaturalInteger, "1"));
                AddSoftDeviceInstruction(InstructionType.DisplayBackground, new ParameterFormatDefinition(ParameterFormat.NaturalInteger, "1"));
                AddSoftDeviceInstruction(InstructionType.DisplayAdd,        new ParameterFormatDefinition(ParameterFormat.Float, "1"));
                AddSoftDeviceInstruction(InstructionType.DisplayResize,     null);
				// Repeat is added with attachDefaultParameter set to false. A new loop therefore
				// starts without a parameter even though its format has the default "10".
				InstructionTypeDefinitions.Add(InstructionType.Repeat, new InstructionTypeDefinition(InstructionType.Repeat, InstructionCategory.FlowControl, HardwareAddressing.Mode.Unsupported, new ParameterFormatDefinition(ParameterFormat.NaturalInteger, "10"), false));
			}
			
			InstructionTypeDefinition result;
			if (!InstructionTypeDefinitions.TryGetValue(instructionType, out result))
			{
				Debug.LogError("Could not find type definition for " + instructionType);
			}
			
			return result;
		}


		private void AddStartInstruction(InstructionType instructionType)
		{
			// Start blocks get no parameter format, so MayHaveParameter is false for them.
			InstructionTypeDefinitions.Add(instructionType, new InstructionTypeDefinition(instructionType, InstructionCategory.Start, HardwareAddressing.Mode.Unsupported, null, false));
		}

		private void AddStartOnFlowInstruction(InstructionType instructionType, ParameterFormatDefinition paramDefinition)
		{
			// A default parameter is attached exactly when a format is given; StartOnKeyPress
			// passes null and gets none.
			InstructionTypeDefinitions.Add(instructionType, new InstructionTypeDefinition(instructionType, InstructionCategory.Start, HardwareAddressing.Mode.Unsupported, paramDefinition, paramDefinition != null));
		}

		private void AddHardwareInstruction(InstructionType instructionType, HardwareAddressing.Mode hwAddressing, ParameterFormatDefinition paramDefinition)
		{
			InstructionTypeDefinitions.Add(instructionType, new InstructionTypeDefinition(instructionType, InstructionCategory.HardwareOutput, hwAddressing, paramDefinition, paramDefinition != null));
		}
		
		private void AddFlowControlInstruction(InstructionType instructionType, ParameterFormatDefinition paramDefinition)
		{
			InstructionTypeDefinitions.Add(instructionType, new InstructionTypeDefinition(instructionType, InstructionCategory.FlowControl, HardwareAddressing.Mode.Unsupported, paramDefinition, paramDefinition != null));
		}

		private void AddSoftDeviceInstruction(InstructionType instructionType, ParameterFormatDefinition paramDefinition)
		{
			InstructionTypeDefinitions.Add(instructionType, new InstructionTypeDefinition(instructionType, InstructionCategory.SmartDeviceOutput, HardwareAddressing.Mode.Unsupported, paramDefinition, paramDefinition != null));
		}
		


		/// <summary>
		/// Passing false for attachDefaultParameter skips the default parameter even when the
		/// definition asks for one. An unknown type yields a null definition, which throws at the
		/// Repeat check.
		/// </summary>
		public Instruction CreateInstruction(InstructionType instructionType, bool attachDefaultParameter = true)
		{
			InstructionTypeDefinition instructionTypeDefinition = InstructionFactory.Instance.CreateInstructionTypeDefinition(instructionType);

			Instruction resultInstruction = null;
			if (instructionTypeDefinition.InstructionType == InstructionType.Repeat)
			{
				resultInstruction = new LoopInstruction(instructionTypeDefinition);
			}
			else
			{
				resultInstruction = new Instruction(instructionTypeDefinition);
			}

            switch (instructionTypeDefinition.InstructionType)
			{
			case InstructionType.DisplayAdd:
                    // Each Modes array lists the definition's DefaultInstructionMode first, so the
                    // starting mode lines up with currentModeIndex 0.
                    resultInstruction.Modes = new string[] { "DisplayAdd", "DisplaySubtract", "DisplayMultiplication", "DisplayDivide" };
                    resultInstruction.UpdateMode(instructionTypeDefinition.DefaultInstructionMode);
                    break;
			case InstructionType.DisplayResize:
					resultInstruction.Modes = new string[] { "DisplaySmaller", "DisplayLarger", "DisplayHide" };
                    resultInstruction.UpdateMode(instructionTypeDefinition.DefaultInstructionMode);
                    break;
            case InstructionType.MotorThisWay:
                    resultInstruction.Modes = new string[] { "MotorCounterClockwise", "MotorClockwise" };
                    resultInstruction.UpdateMode(instructionTypeDefinition.DefaultInstructionMode);
                    break;
            case InstructionType.MotorThatWay:
                    resultInstruction.Modes = new string[] { "MotorClockwise", "MotorCounterClockwise" };
                    resultInstruction.UpdateMode(instructionTypeDefinition.DefaultInstructionMode);
                    break;
            }
            
            if (instructionTypeDefinition.AttachDefaultParameter && attachDefaultParameter)
			{
				// The value is set before ChangeParameter, which then stamps the format from the
				// definition onto the parameter.
				Parameter parameter = ParameterFactory.Instance.CreateParameter(DetermineDefaultParameterType(resultInstruction));
				parameter.Value = resultInstruction.InstructionTypeDefinition.ParameterFormatDefinition.DefualtValue;
				resultInstruction.ChangeParameter(parameter);
			}

			return resultInstruction;
		}
		
		/// <summary>
		/// Maps the format to an input kind: String gives TextInput, and PositiveFloat, Float or
		/// NaturalInteger give NumberInput. Other formats, such as LetterAndNaturalInteger used by
		/// PlaySound, log a warning and fall back to NumberInput. A type without a format also
		/// returns NumberInput.
		/// </summary>
		private ParameterType DetermineDefaultParameterType(Instruction instruction)
		{
			ParameterType resultType = ParameterType.NumberInput;
			if (instruction.InstructionTypeDefinition.MayHaveParameter() && instruction.InstructionTypeDefinition.ParameterFormatDefinition != null)
			{
				ParameterFormat supportedFormat = instruction.InstructionTypeDefinition.ParameterFormatDefinition.SupportedFormat;
				switch (supportedFormat)
				{
				case ParameterFormat.String: resultType = ParameterType.TextInput; break;
				case ParameterFormat.PositiveFloat:
				case ParameterFormat.Float:
				case ParameterFormat.NaturalInteger: resultType = ParameterType.NumberInput; break;
				default: Debug.LogWarning("Reached default case when determining parameter type from instruction type definition supported parameter format. Falling back to number input"); break;
				}
			}
			
			return resultType;
		}
    }
}
