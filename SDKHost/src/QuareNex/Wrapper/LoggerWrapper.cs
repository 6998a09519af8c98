/*
 * Lets a remote client change the shared SDK logger's level and write messages through that
 * logger's current writer. It also supplies the level names that the host prints at startup.
 */
using QuareNex.Generic;
using QuareNex.Interfaces;
using System;

namespace QuareNex.Wrapper
{
    public class LoggerWrapper : MarshalByRefObject, ILoggerWrapper, ILogWriter
    {
        private readonly SdkLogger wrappedLogger;
        private static int initCount = 0;

        public LoggerWrapper(SdkLogger logger)
        {
            wrappedLogger = logger;
            initCount++;
        }

        internal LoggerWrapper() : this(SdkLogger.DefaultLogger)
        {
        }

        public override object InitializeLifetimeService()
        {
            return null;
        }

        //
        //# Remote (native scripts) side
        //
        public void SetLogLevel(int level)
        {
            // The integer is cast straight to LoggerLevel without a range check, so the client
            // must send the enum's own numeric values.
            wrappedLogger.LogLevel = (LoggerLevel)level;
        }

        //
        //# ILogWriter
        //
        public void WriteMessage(string message, LoggerLevel level)
        {
            // The message goes to whichever writer is set when the call happens, file or console,
            // so a writer swapped in later is picked up here.
            wrappedLogger.LogWriter.WriteMessage(message, level);
        }

        public static string LevelToString(LoggerLevel level)
        {
            switch (level)
            {
                case LoggerLevel.Verbose:
                    return "Verbose";
                case LoggerLevel.Debug:
                    return "Debug";
                case LoggerLevel.Information:
                    return "Info";
                case LoggerLevel.Warning:
                    return "Warn";
                case LoggerLevel.Error:
                    return "Error";
                case LoggerLevel.Fatal:
                    return "Fatal";
                default:
                    return "Info";
            }
        }
    }
}
