/*
 * Describes one parameter type: its category, an English display name and, for the two sensor
 * types, a default mode. Every field is readonly and set once in the constructor.
 */
namespace Model{
    public class ParameterTypeDefinition{
        public readonly ParameterType ParameterType;
        public readonly Model.ParameterCategory ParameterCategory;
        public readonly string DefaultParameterMode;
        public readonly string DisplayNameEnglish;

        public ParameterTypeDefinition(ParameterType type, ParameterCategory category){
            ParameterType = type;
            ParameterCategory = category;

            // Only the tilt and distance sensor cases set a default mode, and other types leave it
            // null. Any type outside these seven cases leaves the display name null as well.
            switch(ParameterType){
                case ParameterType.TiltSensorNeutral:
                    DefaultParameterMode = "TiltSensorChange";
                    DisplayNameEnglish = "Tilt Sensor Input";
                    break;
                case ParameterType.MotionSensor:
                    DefaultParameterMode = "DistanceSensorChange";
                    DisplayNameEnglish = "Distance Sensor Input";
                    break;
                case ParameterType.NumberInput:
                    DisplayNameEnglish = "Number Input";
                    break;
		        case ParameterType.TextInput:
                    DisplayNameEnglish = "Text Input";
                    break;
		        case ParameterType.RandomInput:
                    DisplayNameEnglish = "Random Input";
                    break;
		        case ParameterType.SoundSensorInput:
                    DisplayNameEnglish = "Sound Sensor Input";
                    break;
		        case ParameterType.DisplayInput:
                    DisplayNameEnglish = "Display Input";
                    break;
            }
        }
    }
}
