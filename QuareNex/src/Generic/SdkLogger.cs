/*
 * Routes SDK log messages through one shared logger created on first use. Each static level method
 * reads the shared logger's LogLevel and drops the message when that level's enum value is greater
 * than its own. Otherwise it prefixes the tag and hands the text to the current ILogWriter.
 * Reading or assigning null never leaves the writer null, because either one yields a
 * DefaultConsoleLogWriter.
 */
using QuareNex.Interfaces;

namespace QuareNex.Generic
{
    public class SdkLogger
    {
        // Static data
        private static object syncRoot = new object();
        /// <summary>
        /// volatile makes a fully constructed instance visible to other threads once it is
        /// published, which the double-checked lock below relies on.
        /// </summary>
        private static volatile SdkLogger instance = null;
        public static SdkLogger DefaultLogger
        {
            get
            {
                // Double-check lock.
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        // The second check stops two threads that both saw null from each creating
                        // a logger.
                        if (instance == null)
                            instance = new SdkLogger();
                    }
                }
                return instance;
            }
        }

        // Member data
        private ILogWriter logWriter;

        public SdkLogger()
        {
            // New loggers start at Debug level.
            LogLevel = LoggerLevel.LoggerLevelDebug;
        }

        public bool DebugLoggingEnabled
        {
            // True only for Verbose or Debug, independent of the numeric comparison the level
            // methods use.
            get { return LogLevel == LoggerLevel.LoggerLevelVerbose || LogLevel == LoggerLevel.LoggerLevelDebug; }
        }

        public LoggerLevel LogLevel
        {
            get; set;
        }

        public ILogWriter LogWriter
        {
            get
            {
                // Created lazily, so the first read after construction gets a default writer.
                if (logWriter == null)
                    logWriter = new DefaultConsoleLogWriter();
                return logWriter;
            }
            set
            {
                if (value == null)
                    logWriter = new DefaultConsoleLogWriter();
                else
                    logWriter = value;
            }
        }

        static public void D(string tag, string message)
        {
            // Enum values are compared numerically, so this filter depends on the declared order
            // of LoggerLevel.
            if (DefaultLogger.LogLevel > LoggerLevel.LoggerLevelDebug)
                return;
            DefaultLogger.LogWriter.WriteMessage(FormatMessage(tag, message), LoggerLevel.LoggerLevelDebug);
        }

        static public void E(string tag, string message)
        {
            if (DefaultLogger.LogLevel > LoggerLevel.LoggerLevelError)
                return;
            DefaultLogger.LogWriter.WriteMessage(FormatMessage(tag, message), LoggerLevel.LoggerLevelError);
        }

        static public void F(string tag, string message)
        {
            if (DefaultLogger.LogLevel > LoggerLevel.LoggerLevelFatal)
                return;
            DefaultLogger.LogWriter.WriteMessage(FormatMessage(tag, message), LoggerLevel.LoggerLevelFatal);
        }

        static public void I(string tag, string message)
        {
            if (DefaultLogger.LogLevel > LoggerLevel.LoggerLevelInfo)
                return;
            DefaultLogger.LogWriter.WriteMessage(FormatMessage(tag, message), LoggerLevel.LoggerLevelInfo);
        }

        static public void V(string tag, string message)
        {
            if (DefaultLogger.LogLevel > LoggerLevel.LoggerLevelVerbose)
                return;
            DefaultLogger.LogWriter.WriteMessage(FormatMessage(tag, message), LoggerLevel.LoggerLevelVerbose);
        }

        static public void W(string tag, string message)
        {
            if (DefaultLogger.LogLevel > LoggerLevel.LoggerLevelWarn)
                return;
            DefaultLogger.LogWriter.WriteMessage(FormatMessage(tag, message), LoggerLevel.LoggerLevelWarn);
        }

        static private string FormatMessage(string tag, string message)
        {
            // For tag BLE:X and message hi the result is BLE:X: hi.
            return tag + ": " + message;
        }
    }
}
