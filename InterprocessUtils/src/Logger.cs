/*
 * Filters messages by level and writes them through Console, stamped with the time and managed
 * thread id. EnableRedirectConsoleToFile can point that output at a per-process file. The host
 * passes both the level and the file switch to the client on the command line.
 */
using System;

using System.Diagnostics;
using System.IO;
using System.Threading;

namespace InterprocessUtils
{
    /// <summary>
    /// Provides a centered place for logging, can change levels of logging or redirect to file.
    /// </summary>
    public static class Logger
    {
        public enum LogLevel : int
        {
            Verbose = 0,
            Debug = 1,
            Warn = 2,
            Error = 3
        }
        /// <summary>
        /// Gets whether or not this uses the console or a file for output
        /// </summary>
        public static bool LogToCustomFile { get; private set; }
        /// <summary>
        /// Messages below this level are dropped. Since Log(message) uses Debug, those messages are
        /// hidden at this default of Warn.
        /// </summary>
        public static LogLevel CurrentLogging = LogLevel.Warn;
        
        static object _logLock = new object();
        static StreamWriter _log;
        
        #region FILE
        public static void EnableRedirectConsoleToFile()
        {
            LogToCustomFile = true;

            lock (_logLock)
            {
                if (_log == null)
                {
                    // The file is named after the process, truncated on each start and readable by
                    // others while open. AutoFlush writes each line at once.
                    _log = new StreamWriter(new FileStream(Process.GetCurrentProcess().ProcessName + "_log.txt", FileMode.Create, FileAccess.Write, FileShare.Read));
                    _log.AutoFlush = true;
                }

                // Redirects all Console output of the process, not only Log.
                Console.SetOut(_log);
            }
        }
        #endregion
        
        #region MSG
        public static void Log(string message)
        {
            Logger.Log(message, LogLevel.Debug);
        }
        /// <summary>
        /// Log a message to console or file with time of log and thread user.
        /// </summary>
        /// <param name="message">Message.</param>
        public static void Log(string message, LogLevel level)
        {
            // Example: with CurrentLogging at Warn (2), a Debug (1) message is dropped and an
            // Error (3) message is written.
            if(level<CurrentLogging)
            {
                return;
            }
            Console.WriteLine(DateTime.Now.ToString("<IPC> [HH:mm:ss.ff] (") + Thread.CurrentThread.ManagedThreadId + ") "  + message);
        }
        #endregion
    }
}
