/*
 * Holds one block parameter's state: the raw value as entered, a value corrected for the current
 * format, a mode picked from a list, an optional hardware port, and the owning instruction and
 * view. Each setter that changes state pushes the change to the two optional listeners, and port
 * changes also go to the notification center. The raw value is the source of truth: the format
 * setter re-derives the shown value from it and ToJson saves it, so changing the format never
 * loses what was typed. Modes and ports cycle through fixed lists in the toggle methods.
 */
using Hardware;
using Interpreter;
using Messaging;
using UnityEngine;
using Views;
using Newtonsoft.Json;
using System;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace Model
{
    public class Parameter : IParameter
    {
        private const string PortChangeNotificationPortKey = "Port change notification port key";
        /// <summary>
        /// Receives value, mode, port and format changes, and is cleared by DetachedAndDestroy.
        /// </summary>
        private IParameterListener parameterListener;
        public IParameterListener ParameterListener
        {
            get { return parameterListener; }
            set
            {
                parameterListener = value;
            }
        }
        /// <summary>
        /// Second listener, which gets value, mode and port changes but never format changes.
        /// </summary>
        private IParameterStateListener parameterStateListener = null;
        public IParameterStateListener ParameterStateListener
        {
            get { return parameterStateListener; }
            set
            {
                parameterStateListener = value;
            }
        }
        /// <summary>
        /// rawValue keeps the text exactly as it was set, and privateValue is its format-corrected
        /// form, which Value returns.
        /// </summary>
        private string rawValue = "";
        private string privateValue = "";
        /// <summary>
        /// Stores the raw text, recomputes the corrected value and passes the corrected value, not
        /// the raw one, to both listeners. Setting the same raw text again returns early, so no
        /// callback fires even if the format changed in the meantime; the format setter handles
        /// that case itself.
        /// </summary>
        private void UpdateRawValue(string newRawValue)
        {
            if (rawValue == newRawValue)
            {
                return;
            }
            string oldRawValue = rawValue;
            rawValue = newRawValue;
            privateValue = CorrectValueAccordingToParameterFormat(rawValue);
            if (oldRawValue != rawValue)
            {
                if (ParameterListener != null)
                {
                    ParameterListener.DidChangeValue(Value);
                }
                if (ParameterStateListener != null)
                {
                    ParameterStateListener.DidChangeValue(Value);
                }
            }
        }
        /// <summary>
        /// Reads return the corrected text and writes go through UpdateRawValue, so a read right
        /// after a write can differ: writing "2.6" under NaturalInteger reads back "3".
        /// </summary>
        public string Value
        {
            get
            {
                return privateValue;
            }
            set
            {
                UpdateRawValue(value);
            }
        }
        private string mode = "";
        public string Mode
        {
            get { return mode; }
            // Listeners hear only real changes, so assigning the current mode again is silent.
            set
            {
                string oldMode = mode;
                mode = value;
                if (oldMode != mode)
                {
                    if (ParameterListener != null)
                    {
                        ParameterListener.DidChangeMode(mode);
                    }
                    if (ParameterStateListener != null)
                    {
                        ParameterStateListener.DidChangeMode(mode);
                    }
                }
            }
        }
        /// <summary>
        /// In the factory only the two sensor types get a list; null makes ToggleModes do nothing.
        /// </summary>
        public string[] Modes { get; set; }
        /// <summary>
        /// Starts at 0, which matches the factory's default mode (the first list entry), so the
        /// first toggle moves to the second entry. The index is not updated when Mode is set
        /// directly.
        /// </summary>
        private int currentModeIndex = 0;
        /// <summary>
        /// Moves to the next mode and wraps from the last index back to the first, so with four
        /// modes the index goes 0, 1, 2, 3, 0. Each toggle then queues an analytics event with the
        /// parameter type and the new mode.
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
                Mode = Modes[currentModeIndex];
            }
            else
            {
                Mode = Modes[++currentModeIndex];
            }
            AnalyticsLogger.Instance.AddAdobeLoggerAction(() =>
			{
                AnalyticsLogger.Instance.AdobeLogger.tracker.Programming.BlockModeChange(ParameterTypeDefinition.ParameterType.ToString(), Mode);
            });
        }
        private HardwarePort port = null;
        public HardwarePort Port
        {
            get { return port; }
            // With a previous port, the listeners and the notification center hear only of a port
            // that differs from it. With no previous port, only the notification center is told,
            // even when the new value is also null. The new port is stored only after these
            // notifications.
            set
            {
                if (port != null)
                {
                    if (!port.Equals(value))
                    {
                        if (ParameterListener != null)
                        {
                            ParameterListener.DidChangePort(value);
                        }
                        if (ParameterStateListener != null)
                        {
                            ParameterStateListener.DidChangePort(value);
                        }
                        NotificationCenter.Instance.OnPortChangeNotification(new NotificationCenter.PortChangeEventArgs(value));
                    }
                }
                else
                {
                    NotificationCenter.Instance.OnPortChangeNotification(new NotificationCenter.PortChangeEventArgs(value));
                }
                port = value;
            }
        }
        private Instruction instruction;
        public Instruction Instruction
        {
            get { return instruction; }
            set
            {
                // The removal hook runs before the field is cleared, so the view still sees the
                // old instruction. The added hook runs after any non-null assignment, including
                // reassigning the same instruction.
                if (instruction != null && View != null && value == null)
                {
                    View.OnPreInstructionRemove();
                }
                instruction = value;
                if (instruction != null && View != null)
                {
                    View.OnPostInstructionAdded();
                }
            }
        }
        public ParameterTypeDefinition ParameterTypeDefinition { get; private set; }
        public Views.ParameterBlockView View { get; set; }
        public ParameterType Type { get; set; }
        public bool IsHardwareSensible { get; set; }
        /// <summary>
        /// Type starts as the definition's type but has a public setter, so it can later differ
        /// from ParameterTypeDefinition.ParameterType, which is the value ToJson writes.
        /// </summary>
        public Parameter(ParameterTypeDefinition parameterTypeDefinition)
        {
            ParameterTypeDefinition = parameterTypeDefinition;
            Type = parameterTypeDefinition.ParameterType;
        }
        /// <summary>
        /// Lets the format setter read the stored raw text rather than the corrected Value.
        /// </summary>
        string RawValue
        {
            get { return rawValue; }
        }
        private ParameterFormat parameterFormat;
        public ParameterFormat ParameterFormat
        {
            get
            {
                return parameterFormat;
            }
            // Re-derives the shown value from the raw text under the new format and always sends a
            // value callback, even when the format is unchanged. The format callback goes only to
            // ParameterListener and only on a real change. With '.' as the culture's separator,
            // raw "2.7" reads "3" as NaturalInteger and "2.7" again after switching to Float.
            set
            {
                ParameterFormat oldFormat = parameterFormat;
                parameterFormat = value;
                privateValue = CorrectValueAccordingToParameterFormat(RawValue);
                if (ParameterListener != null)
                {
                    ParameterListener.DidChangeValue(Value);
                    if (oldFormat != parameterFormat)
                    {
                        ParameterListener.DidChangeParameterFormat(parameterFormat);
                    }
                }
                if (ParameterStateListener != null)
                {
                    ParameterStateListener.DidChangeValue(Value);
                }
            }
        }
        /// <summary>
        /// Maps raw text to its display form for the current format. Text that does not parse as a
        /// number counts as 0, because TryParse leaves its out value at 0.
        /// </summary>
        private string CorrectValueAccordingToParameterFormat(string rawValueToCorrect)
        {
            string correctedValue = rawValueToCorrect;
            // Counts the digits typed after the culture's decimal separator so numeric output
            // keeps the same precision. For "3.50" the separator is at index 1, giving 4 - 1 - 1 =
            // 2 decimals and the output "3.50".
            int separatorPosition = rawValueToCorrect.IndexOf(System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator);
            // A fresh NumberFormatInfo with an empty group separator, so "N" formatting prints
            // 12345 rather than 12,345.
            System.Globalization.NumberFormatInfo noGroupSeprator = new System.Globalization.NumberFormatInfo();
            noGroupSeprator.NumberGroupSeparator = "";
            noGroupSeprator.NumberDecimalDigits = (separatorPosition != -1) ? rawValueToCorrect.Length - separatorPosition - 1 : 0;
            // A trailing separator is added back after formatting, so a half-typed "3." (0
            // decimals) stays "3." instead of becoming "3".
            string hangingSeparator = rawValueToCorrect.EndsWith(System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator) ? System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator : "";
            switch (ParameterFormat)
            {
                // String values pass through unchanged.
                case ParameterFormat.String:
                    correctedValue = rawValueToCorrect;
                    break;
                case ParameterFormat.PositiveFloat:
                    {

                        float floatValue = 0f;
                        float.TryParse(rawValueToCorrect, out floatValue);
                        // Negatives are clamped to zero while keeping the typed precision, so
                        // "-2.5" has 1 decimal and becomes "0.0".
                        correctedValue = (floatValue < 0 ? (0f).ToString("N", noGroupSeprator) : Math.Abs(floatValue).ToString("N", noGroupSeprator)) + hangingSeparator;
                        break;
                    }
                case ParameterFormat.NaturalInteger:
                    {
                        float floatValue = 0f;
                        float.TryParse(rawValueToCorrect, out floatValue);
                        // Negatives become "0", and other values round to a whole number with
                        // Math.Round's default to-even rule, so "2.5" gives "2" and "3.5" gives
                        // "4".
                        correctedValue = floatValue < 0 ? (0).ToString("0") : Math.Round(floatValue).ToString("0");
                        break;
                    }
                case ParameterFormat.Float:
                    {
                        float floatValue = 0f;
                        float.TryParse(rawValueToCorrect, out floatValue);
                        // Keeps the sign and the typed precision, so "-1.25" stays "-1.25", while
                        // "abc" becomes "0".
                        correctedValue = floatValue.ToString("N", noGroupSeprator) + hangingSeparator;
                        break;
                    }
                // A single capital letter is kept and longer text containing capitals becomes "0";
                // the integer check then overrides: 1 to 28 stay as typed and any other integer
                // becomes "0". Text matching neither keeps its raw form.
                case ParameterFormat.LetterAndNaturalInteger:
                    {
                        if (Regex.IsMatch(rawValueToCorrect, @"[A-Z]"))
                        {
                            if (rawValueToCorrect.Length != 1)
                            {
                                correctedValue = "0";
                            }
                            else
                            {
                                correctedValue = rawValueToCorrect;
                            }
                        }
                        int value;
                        if (Int32.TryParse(rawValueToCorrect, out value))
                        {
                            if (value > 0 && value < 29)
                            {
                                correctedValue = rawValueToCorrect;
                            }
                            else
                            {
                                correctedValue = "0";
                            }
                        }
                        break;
                    }
            }

            // Runs on every raw-value or format change, so each correction is logged.
            Debug.Log("correctedValue: " + correctedValue);
            return correctedValue;
        }
        /// <summary>
        /// Detaches from the instruction and silences the main listener before the view is told.
        /// Instruction is dereferenced without a check, so it must be set. ParameterStateListener
        /// is left in place.
        /// </summary>
        public void DetachedAndDestroy()
        {
            Instruction.ChangeParameter(null);
            ParameterListener = null;
            if ((bool)View)
            {
                View.OnDetachedAndDestroy();
            }
        }
        /// <summary>
        /// Cycles through the by-port hardware ports and then back to no port, so with ports A, B,
        /// C the sequence is null, A, B, C, null. A port missing from the list gives IndexOf -1, so
        /// the next step lands on the first port. Each assignment goes through the Port setter and
        /// its notifications.
        /// </summary>
        public void TogglePort()
        {
            var allAvailablePorts = HardwareAddressing.ListOfAllHardwarePortsForAddressingMode(HardwareAddressing.Mode.ByPort);
            if(allAvailablePorts.Count == 0)
            {
                Debug.LogError(string.Format("Cannot toggle ports - no HardwarePorts for addressing mode {0}", HardwareAddressing.Mode.ByPort));
                return;
            }

            if (Port == null)
            {
                Port = allAvailablePorts[0];
            }
            else if (Port.Equals(allAvailablePorts[allAvailablePorts.Count - 1]))
            {
                Port = null;
            }
            else
            {
                int currentPortIndex = allAvailablePorts.IndexOf(Port);
                Port = allAvailablePorts[currentPortIndex + 1];
            }
        }
        /// <summary>
        /// Writes a "Parameter" object holding the type as its integer enum value, the mode and the
        /// raw, uncorrected text, plus the port only when one is set. The writer must currently be
        /// inside an object for the property name to be valid.
        /// </summary>
        public void ToJson(JsonWriter writer)
        {
            writer.WritePropertyName("Parameter");
            writer.WriteStartObject();
            writer.WritePropertyName("ParameterType");
            writer.WriteValue((int)ParameterTypeDefinition.ParameterType);
            writer.WritePropertyName("Mode");
            writer.WriteValue(mode);
            writer.WritePropertyName("RawValue");
            writer.WriteValue(rawValue);
            if (Port != null)
            {
                writer.WritePropertyName("Port");
                Port.ToJson(writer);
            }
            writer.WriteEndObject();
        }
    }
}
