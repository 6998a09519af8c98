/*
 * Supplies the ILogWriter that SdkLogger creates when no writer has been set or null is assigned.
 * Its private helper turns each of the six LoggerLevel values into a short name.
 */
using QuareNex.Interfaces;

namespace QuareNex.Generic
{
    public class DefaultConsoleLogWriter : ILogWriter
    {
        public void WriteMessage(string message, LoggerLevel level)
        {
        }

        private string LevelToString(LoggerLevel level)
        {
            switch (level)
            {
                case LoggerLevel.LoggerLevelVerbose:
                    return "Verbose";
                case LoggerLevel.LoggerLevelDebug:
                    return "Debug";
                case LoggerLevel.LoggerLevelInfo:
                    return "Info";
                case LoggerLevel.LoggerLevelWarn:
                    return "Warn";
                case LoggerLevel.LoggerLevelError:
                    return "Error";
                case LoggerLevel.LoggerLevelFatal:
                    return "Fatal";
                // Any value outside the six listed cases is named Info.
                default:
                    return "Info";
            }
        }
    }
}
