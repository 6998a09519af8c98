using AOT;

namespace ZenvaRio
{
    /// <summary>
    /// Available logging levels for the underlying QuareNex logger (C++, LDDLDeviceSDK.dll).
    /// </summary>
    public enum LEGOLogLevel
    {
        /// <summary>
        /// Verbose logging.
        /// </summary>
        Verbose = 0,
        /// <summary>
        /// Debug logging.
        /// </summary>
        Debug,
        /// <summary>
        /// Informal logging.
        /// </summary>
        Info,
        /// <summary>
        /// Warnings.
        /// </summary>
        Warn,
        /// <summary>
        /// Error logging.
        /// </summary>
        Error,
        /// <summary>
        /// Logging of fatal errors.
        /// </summary>
        Fatal
    }
    /// <summary>
    /// Unitialized is value 0, so a status field that was never assigned reads as uninitialized.
    /// </summary>
    internal enum LEGOSDKStatus
    {
        Unitialized,
        Ok,
        OutdatedOS,
        HardwareNotSupported
    };

    /// <summary>
    /// Callback for when the underlying SDK goes away.
    /// </summary>
    public interface ILEGOSDKState
    {
        void OnSDKDisappeared();
    }

    /// <summary>
    /// Levels follow LEGOLogLevel, where Verbose is 0 and Fatal is the highest.
    /// </summary>
    public interface ILEGOLogger
    {
        void SetLogLevel(LEGOLogLevel level);
    }
}
