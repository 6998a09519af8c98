/*
 * An unchanging description of one instruction kind: its type, category, hardware addressing,
 * parameter format and whether a default parameter is attached. The constructor stores those
 * values and, by a switch on the type, fills in the English display name and, for the four modal
 * types, the default mode.
 */
using Hardware;

namespace Model
{
	public class InstructionTypeDefinition
	{
		public readonly InstructionType InstructionType;

		public readonly InstructionCategory InstructionCategory;

		public readonly HardwareAddressing.Mode SupportedHardwareAddressingMode;

		public readonly ParameterFormatDefinition ParameterFormatDefinition;


		/// <summary>
		/// Set only for MotorThisWay, MotorThatWay, DisplayAdd and DisplayResize, and null for
		/// every other type.
		/// </summary>
		public readonly string DefaultInstructionMode;

		/// <summary>
		/// Stays null for any type the switch does not list. Instruction.Name returns this value.
		/// </summary>
		public readonly string DisplayNameEnglish;

		/// <summary>
		/// Read by CreateInstruction to decide whether a new instruction gets a default parameter.
		/// </summary>
		public readonly bool AttachDefaultParameter;


		/// <summary>
		/// Kept separate from AttachDefaultParameter: Repeat has a format but no default parameter.
		/// </summary>
		public bool MayHaveParameter()
		{
			return ParameterFormatDefinition != null;
		}

		public InstructionTypeDefinition(InstructionType type, 
		                                 InstructionCategory category,
		                                 HardwareAddressing.Mode supportedHardwareAddressingType,
		                                 ParameterFormatDefinition parameterFormatDefinition,
		                                 bool attachDefaultParameter)
		{
			this.InstructionType = type;
			this.InstructionCategory = category;
			this.SupportedHardwareAddressingMode = supportedHardwareAddressingType;
			this.ParameterFormatDefinition = parameterFormatDefinition;
			this.AttachDefaultParameter = attachDefaultParameter;

			switch (InstructionType) 
            {
                case InstructionType.Start:             DisplayNameEnglish = "Start Block"; break;
                case InstructionType.MotorPower:        DisplayNameEnglish = "Motor Power Block"; break;
                case InstructionType.MotorOnFor:        DisplayNameEnglish = "Motor On For Block"; break;
                case InstructionType.MotorOff:          DisplayNameEnglish = "Motor Off Block"; break;
                case InstructionType.MotorThisWay:      DefaultInstructionMode = "MotorCounterClockwise"; DisplayNameEnglish = "Motor This Way Block"; break;
                case InstructionType.MotorThatWay:      DefaultInstructionMode = "MotorClockwise"; DisplayNameEnglish = "Motor That Way Block"; break;
                case InstructionType.Light:             DisplayNameEnglish = "Light Block"; break;
                case InstructionType.PlaySound:         DisplayNameEnglish = "Play Sound Block"; break;
                case InstructionType.Display:           DisplayNameEnglish = "Display Block"; break;
                case InstructionType.WaitFor:           DisplayNameEnglish = "Wait For Block"; break;
				case InstructionType.SendMessage:       DisplayNameEnglish = "Send Message Block"; break;
				case InstructionType.StartOnMessage:    DisplayNameEnglish = "Start On Message Block"; break;
				case InstructionType.StartOnKeyPress:   DisplayNameEnglish = "Start On Key Press Block"; break;
                case InstructionType.DisplayBackground: DisplayNameEnglish = "Display Background Block"; break;
                case InstructionType.DisplayAdd:        DefaultInstructionMode = "DisplayAdd"; DisplayNameEnglish = "Add To Display Block"; break;
                case InstructionType.DisplayResize:     DefaultInstructionMode = "DisplaySmaller"; DisplayNameEnglish = "Display Medium Size Block"; break;
                case InstructionType.Repeat:            DisplayNameEnglish = "Repeat Block"; break;
			}
		}
	}
}
