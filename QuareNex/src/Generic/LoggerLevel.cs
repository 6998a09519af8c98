namespace QuareNex.Generic
{
    /// <summary>
    /// One set of levels, in the order of the app's log levels (Verbose = 0 ... Fatal = 5). The
    /// LoggerLevel* names are the same levels under the names the SDK core uses.
    /// </summary>
    public enum LoggerLevel
    {
        Verbose,
        Debug,
        Information,
        Warning,
        Error,
        Fatal,
        LoggerLevelVerbose = Verbose,
        LoggerLevelDebug = Debug,
        LoggerLevelInfo = Information,
        LoggerLevelWarn = Warning,
        LoggerLevelError = Error,
        LoggerLevelFatal = Fatal
    }
}
