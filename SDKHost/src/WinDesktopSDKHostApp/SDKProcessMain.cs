/*
 * Runs the SDK host process. Main installs the exception hooks and reads the configuration to set
 * up the console window, the logger and the options. It then either runs the in-process self-check
 * or publishes RemotableLegoSdkRoot for remoting and blocks until the named StopProcess event is
 * signaled. Startup errors are logged and also end in that wait, so a failed startup still keeps
 * the process up until it is told to stop. TempDelegate is a device manager delegate that only
 * prints devices as they appear.
 */
using QuareNex.Generic;
using ProcessHelpers;
using RemotableLegoSdk;
using System;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Lifetime;
using System.Threading;

namespace WinDesktopSDKHostApp
{
    /// <summary>
    /// Prints each device that appears; all other manager notifications are accepted and ignored.
    /// </summary>
    public class TempDelegate : MarshalByRefObject, QuareNex.Interfaces.IDeviceManagerDelegate
    {
        public void DeviceDidAppear(QuareNex.Interfaces.IDeviceManager deviceManager, QuareNex.Interfaces.IDevice device)
        {
            System.Console.WriteLine(">>>>>>>>> " + device);
        }

        public void DeviceDidDisappear(QuareNex.Interfaces.IDeviceManager deviceManager, QuareNex.Interfaces.IDevice device)
        {
        }

        public void DidChangeDeviceConnectingState(QuareNex.Interfaces.IDeviceManager deviceManager, QuareNex.Interfaces.IDevice device)
        {
        }

        public void DidDisconnectFromDevice(QuareNex.Interfaces.IDeviceManager deviceManager, QuareNex.Interfaces.IDevice device, bool autoReconnect)
        {
        }

        public void DidFailToConnectToDevice(QuareNex.Interfaces.IDeviceManager deviceManager, QuareNex.Interfaces.IDevice device, bool autoReconnect)
        {
        }

        public void DidFinishInterrogatingDevice(QuareNex.Interfaces.IDeviceManager deviceManager, QuareNex.Interfaces.IDevice device)
        {
        }

        public void DidStartInterrogatingDevice(QuareNex.Interfaces.IDeviceManager deviceManager, QuareNex.Interfaces.IDevice device)
        {
        }

        public void WillStartConnectingToDevice(QuareNex.Interfaces.IDeviceManager deviceManager, QuareNex.Interfaces.IDevice device)
        {
        }
    }

    class SDKProcessMain
    {
        const string tag = "SDKProcessMain";

        /// <summary>
        /// This stays null until InitializeProcess runs, and LogMessage writes nothing while it is
        /// null.
        /// </summary>
        public static QuareNex.Generic.SdkLogger sharedLogger = null;

        static bool isStandaloneTestMode = false;
        /// <summary>
        /// Holding the handle in a static field keeps it referenced for the life of the process.
        /// </summary>
        static InterprocessUtils.ClientInterprocessHandle interprocessHandle;

        // Signals the process that is should stop
        static readonly EventWaitHandle terminator = new EventWaitHandle(false, EventResetMode.ManualReset, "StopProcess");


        //
        // Logger setup
        //
        static void InitializeLogger()
        {
        }

        private static LoggerLevel StringToLevel(string level)
        {
            // Matching ignores case, and any unknown name falls back to Information, so "warn"
            // gives Warning and "trace" gives Information.
            string upperLevel = level.ToUpper();

            if("VERBOSE" == upperLevel)
            {
                return LoggerLevel.Verbose;
            }
            else if ("DEBUG" == upperLevel)
            {
                return LoggerLevel.Debug;
            }
            else if ("INFO" == upperLevel)
            {
                return LoggerLevel.Information;
            }
            else if ("WARN" == upperLevel)
            {
                return LoggerLevel.Warning;
            }
            else if ("ERROR" == upperLevel)
            {
                return LoggerLevel.Error;
            }
            else if ("FATAL" == upperLevel)
            {
                return LoggerLevel.Fatal;
            }

            return LoggerLevel.Information; // default
        }

        //
        // Remoting setup
        //

        static void InitializeProcess()
        {
            // The reader never throws for a missing or unreadable file. In that case every option
            // below takes its default: a hidden console, console logging and the Error level.
            ProcessHelpers.VerySimpleConfigFileReader configFileReader = new ProcessHelpers.VerySimpleConfigFileReader(ProcessHelpers.ConfigFileName.Get());

            if (configFileReader.showWindow != null)
            {
                ConsoleWindowHelper.ShowWindow(true);
            }
            else
            {
                ConsoleWindowHelper.ShowWindow(false);
            }

            sharedLogger = QuareNex.Generic.SdkLogger.DefaultLogger;
            
            if (configFileReader.logToFile != null)
            {
                string loggerFilename = "WeDo 2.0_LEGO Wireless SDK 2.x.log";
                // This is a relative name, so the log file is created in the process's current
                // working directory.
                sharedLogger.LogWriter = new QuareNex.Generic.SimpleFileLogWriter(loggerFilename);
            }
            else
            {
                sharedLogger.LogWriter = new QuareNex.Generic.DefaultConsoleLogWriter();
            }

            if(configFileReader.logLevel != null)
            {
                sharedLogger.LogLevel = StringToLevel(configFileReader.logLevel);
            }
            else
            {
                sharedLogger.LogLevel = LoggerLevel.Error; // by default log only Error and Fatal
            }

            // Prints the effective level name to the console, whichever log writer is in use.
            Console.WriteLine(QuareNex.Wrapper.LoggerWrapper.LevelToString(sharedLogger.LogLevel));

            if (configFileReader.standaloneTestMode != null)
            {
                isStandaloneTestMode = true;
            }

            if(configFileReader.disableBluetoothRadioDongleCheck)
            {
                QuareNex.Bluetooth.BluetoothDeviceManager.DisableBluetoothRadioDongleCheck = true;
            }
        }

        static void InitializeRemoting()
        {
            // The handle is created before the service type is registered, and
            // NotifyAllAdvertisingIsDone is sent only after registration, so the service already
            // exists when the notification goes out.
            interprocessHandle = new InterprocessUtils.ClientInterprocessHandle("LEGOSDK", true);
            // Singleton mode makes every client share one RemotableLegoSdkRoot instance, created
            // on the first call, at the URI "RemotableLegoSdk".
            RemotingConfiguration.RegisterWellKnownServiceType(
                   typeof(RemotableLegoSdkRoot),
                   "RemotableLegoSdk",
                   WellKnownObjectMode.Singleton
               );

            interprocessHandle.NotifyAllAdvertisingIsDone();
        }


        private static void WaitForTheEnd(string msg)
        {
            LogMessage(msg);
            // Blocks until any process sets the named StopProcess event. Because it is a
            // manual-reset event, it stays signaled once set.
            terminator.WaitOne();
        }


        //
        // setup process hooks
        //
        private static void InitializeProcessHooks()
        {
            ProcessHelpers.MemoryTracker.Register();

            // These hooks are installed before anything else in Main, so any exception that later
            // escapes any thread is logged and ends the process.
            AppDomain.CurrentDomain.UnhandledException += UnhandledExceptionHandler;
        }

        private static void InternalTest()
        {
            QuareNex.Wrapper.IQuareNex sdk = new RemotableLegoSdkRoot();
            while(true)
            {
                Console.WriteLine(sdk.Status);
            }
        }

        private static void LogMessage(string msg)
        {
            LogMessage(msg, sharedLogger == null ? LoggerLevel.Error : sharedLogger.LogLevel);
        }

        private static void LogMessage(string msg, LoggerLevel level)
        {
            if(null != sharedLogger)
            {
                // Writes through SdkLogger.E whenever sharedLogger is set. Messages sent before
                // InitializeProcess has set it are not logged anywhere.
                QuareNex.Generic.SdkLogger.E(tag, msg);
            }
        }

        private static void DoStandaloneInteractiveTest()
        {
            ProcessHelpers.InteractiveStandaloneTest interactiveStandaloneTest = new ProcessHelpers.InteractiveStandaloneTest();
            interactiveStandaloneTest.Run();
        }

        static void Main(string[] args)
        {
            try
            {
                InitializeProcessHooks();
                InitializeLogger();
                InitializeProcess();

                // In test mode Main returns right after the self-check, so remoting is never set
                // up.
                if (isStandaloneTestMode)
                {
                    LogMessage("Starting in interactive test mode", LoggerLevel.Error);
                    DoStandaloneInteractiveTest();
                    return;
                }

                InitializeRemoting();
                // Startup has succeeded; the main thread now only waits for the stop event while
                // remoting serves calls on other threads.
                WaitForTheEnd("LEGO BLE SDK Server started on port: " + 36871);
            }
            catch (Exception exception)
            {
                LogMessage("Exception caught during startup: " + exception.ToString(), LoggerLevel.Fatal);
                // A failed startup also waits for the stop event instead of returning, so the
                // process stays up until it is told to stop.
                WaitForTheEnd("LEGO BLE SDK Server failed initialization with exception " + exception.ToString());
            }
        }

        static void UnhandledExceptionHandler(object sender, UnhandledExceptionEventArgs eea)
        {
            try
            {
                Exception exception = (Exception)eea.ExceptionObject;
                LogMessage("[UnhandledExceptionHandler] Should terminate process!!: " + exception.ToString(), LoggerLevel.Fatal);
            }
            catch (Exception)
            {
            }

            finally
            {
                // This is in finally, so the process always exits with code 1, even when the
                // exception object is not an Exception or the logging itself fails.
                Environment.Exit(1);
            }
        }
    }
}
