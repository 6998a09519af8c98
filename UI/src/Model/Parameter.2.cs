/*
 * Defines the parameter contract: a parameter holds a string value, a format, a mode picked from a
 * modes list and a hardware port, and links back to its instruction and two listeners. The value
 * listener also hears format changes, while the state listener hears only value, port and mode.
 * Enums classify parameter types, formats and categories.
 */
using System;
using UnityEngine;
using Views;
using Hardware;

namespace Model 
{
	public interface IParameter
	{
		ParameterBlockView View { get; set; }
        ParameterType Type { get; set; }
        ParameterFormat ParameterFormat { get; set; }

		string Value { get; set; }
		Instruction Instruction { get; set; }
		IParameterListener ParameterListener { get; set; }
		IParameterStateListener ParameterStateListener { get; set; }
        string Mode { get; set; }
        string[] Modes { get; set; }
        HardwarePort Port { get; set; }
		void DetachedAndDestroy ();
	}
		
	public interface IParameterListener 
	{
		void DidChangeValue (string value);
		void DidChangeParameterFormat (ParameterFormat parameterFormat);
		void DidChangePort(HardwarePort port);
	    void DidChangeMode(string mode);
    }
		
	public interface IParameterStateListener 
	{
		void DidChangeValue (string value);
		void DidChangePort(HardwarePort port);
	    void DidChangeMode(string mode);
    }

    public enum ParameterType
    {
        Unknown,
        TiltSensorNeutral,
        MotionSensor,
        NumberInput,
        TextInput,
        RandomInput,
        SoundSensorInput,
        DisplayInput,
        // Sound inputs that WaitForController names; no palette block creates them.
        SoundLeftMiddle,
        SoundMiddleRight,
        SoundLeftRight,
        SoundLeftMiddleRight,
        SoundCarBrake,
        SoundMachineSqueal,
     }

    /// <summary>
    /// Numbering jumps after String: 1 has no member, so PositiveFloat is 3, Float 4, Unknown 5 and
    /// LetterAndNaturalInteger 6; casting 1 gives an unnamed value.
    /// </summary>
    public enum ParameterFormat
    {
        String = 0,
        NaturalInteger = 2,
        PositiveFloat,
        Float,
        Unknown,
        LetterAndNaturalInteger
    }



    public enum ParameterCategory
    {
        HardwareInput,
        SmartDeviceInput
    }
}
