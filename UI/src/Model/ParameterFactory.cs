/*
 * Lazily creates one shared factory that builds parameter type definitions and new parameters with
 * defaults for each type. The definition table is filled on the first
 * CreateParameterTypeDefinition call. CreateParameter goes through that call before it sets the
 * modes, the starting values and the hardware flag for the requested type.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Model
{

    public class ParameterFactory
    {

        private static ParameterFactory instance;
        
        /// <summary>
        /// Filled on the first lookup with seven entries: two hardware sensor types and five smart
        /// device input types. A null table triggers that filling.
        /// </summary>
        public Dictionary<ParameterType, ParameterTypeDefinition> ParameterTypeDefinitions;


        private ParameterFactory() { }

        /// <summary>
        /// Created on first access; every later access returns the same instance.
        /// </summary>
        public static ParameterFactory Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new ParameterFactory();
                }
                return instance;
            }
        }

        /// <summary>
        /// Returns the shared definition for a type, so all parameters of one type hold the same
        /// definition object. An unlisted type is logged and yields null, because TryGetValue
        /// leaves its out value at the default.
        /// </summary>
        public ParameterTypeDefinition CreateParameterTypeDefinition(ParameterType parameterType)
        {
            if (ParameterTypeDefinitions == null)
            {
                ParameterTypeDefinitions = new Dictionary<ParameterType, ParameterTypeDefinition>();
                AddHardwareParameter(ParameterType.TiltSensorNeutral);
                AddHardwareParameter(ParameterType.MotionSensor);
                AddSmartDeviceParameter(ParameterType.NumberInput);
                AddSmartDeviceParameter(ParameterType.TextInput);
                AddSmartDeviceParameter(ParameterType.RandomInput);
                AddSmartDeviceParameter(ParameterType.SoundSensorInput);
                AddSmartDeviceParameter(ParameterType.DisplayInput);
            }
            ParameterTypeDefinition requestedParameterDefinition;
            if (!ParameterTypeDefinitions.TryGetValue(parameterType, out requestedParameterDefinition))
            {
                Debug.LogError("Could not find type definition for " + parameterType);
            }
            return requestedParameterDefinition;
        }

        /// <summary>
        /// Dictionary.Add throws on a duplicate key, so each type can be registered only once.
        /// </summary>
        private void AddSmartDeviceParameter(ParameterType parameterType)
        {
            ParameterTypeDefinitions.Add(parameterType, new ParameterTypeDefinition(parameterType, ParameterCategory.SmartDeviceInput));
        }

        private void AddHardwareParameter(ParameterType parameterType)
        {
            ParameterTypeDefinitions.Add(parameterType, new ParameterTypeDefinition(parameterType, ParameterCategory.HardwareInput));
        }

        /// <summary>
        /// Both sensor types get a mode list whose first entry equals the definition's default
        /// mode, and only they are marked hardware sensible. Number and text inputs start with
        /// sample text set through Value, while the other smart device types get no modes and keep
        /// an empty value.
        /// </summary>
        public Parameter CreateParameter(ParameterType parameterType)
        {
            ParameterTypeDefinition requestedParameterDefinition = ParameterFactory.Instance.CreateParameterTypeDefinition(parameterType);

            Parameter parameter = new Parameter(requestedParameterDefinition);
            parameter.IsHardwareSensible = false;

            switch (requestedParameterDefinition.ParameterType)
            {
                case ParameterType.TiltSensorNeutral:
                    parameter.Modes = new string[] { "TiltSensorChange", "TiltSensorLeft", "TiltSensorRight", "TiltSensorBackward", "TiltSensorForward", "TiltSensorNeutral" };
                    parameter.Mode = parameter.ParameterTypeDefinition.DefaultParameterMode;
                    parameter.IsHardwareSensible = true;
                    break;
                case ParameterType.MotionSensor:
                    parameter.Modes = new string[] { "DistanceSensorChange", "DistanceSensorDefault", "DistanceSensorCloser", "DistanceSensorFurther" };
                    parameter.Mode = parameter.ParameterTypeDefinition.DefaultParameterMode;
                    parameter.IsHardwareSensible = true;
                    break;
                case ParameterType.NumberInput:
                    parameter.Value = "123";
                    break;
                case ParameterType.TextInput:
                    parameter.Value = "abc";
                    break;

            }
            return parameter;
        }


    }

}
