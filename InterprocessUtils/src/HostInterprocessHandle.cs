/*
 * Launches a client executable as a child process and passes it this process's port, id, window
 * handle and log level on the command line. It then waits until the client reports that it is
 * ready. PrepareUnityAppForHosting sets up the active window and publishes the
 * InterprocessRegistry singleton that clients call back into. The constructor then opens a
 * loopback channel on a free port and files the handle in the registry under that port. When the
 * child exits, OnChildExited can restart it, giving up and invoking the registered crash callback
 * after too many restarts within a minute.
 */
using System;
using System.Diagnostics;
using System.Runtime.Remoting;
using System.Collections.Generic;
using System.Threading;

namespace InterprocessUtils
{
    /// <summary>
    /// Host interprocess handle starts the remote process (client) and keeps an eye on it.
    /// </summary>
    public class HostInterprocessHandle : InterprocessHandle
    {
        #region EVENTS
        /// <summary>
        /// This event is fired when a child process closed
        /// </summary>
        public event ChildProcessClosedDelegate OnChildProcessClosed;
        /// <summary>
        /// This event is fired when a child is restarted
        /// </summary>
        public event ChildProcessRestartedDelegate OnChildProcessRestarted;
        #endregion

        #region CrashCallback
        static HostInterprocessHandle()
        {

        }
        /// <summary>
        /// Registers the crash call.
        /// Crash call is meant to contain code for unity, to crash the app, precisely do
        /// UnityEditor.EditorApplication.isPlaying = false;
        /// </summary>
        /// <param name="callback">Callback.</param>
        public static void RegisterCrashCall(OnCrashUnity callback)
        {
            // Stored in a static field, so one callback serves every host handle. OnChildExited
            // invokes it when a child restarts too often.
            CrashUnityCall = callback;
        }
        #endregion
        #region CHILD_START_STOP
        /// <summary>
        /// Times of restarts, oldest first. OnChildExited trims the list to MAX_RESTARTS_PER_MINUTE
        /// entries.
        /// </summary>
        private List<DateTime> lastRestarts = new List<DateTime>();
        /// <summary>
        /// Process-wide flag, so the window style change and registry publication happen only once,
        /// however many host handles are built.
        /// </summary>
        private static bool _UnityIsReady;

        /// <summary>
        /// Read on each child exit. ShutDownRemotableProcess and the restart limit both clear it.
        /// This field and the three below must be set before StartRemotableProcess, which reads
        /// them.
        /// </summary>
        public bool RestartChildIfCrashes;
        public bool CreateNoWindow;
        public WindowsVisibility windowsVisibility;
        /// <summary>
        /// If the child process should log to his own separate logging file,
        /// else it will log via Console.WriteLine
        /// </summary>
        public bool ChildShouldLogToOwnFile;
        /// <summary>
        /// Prepares the unity app for hosting by setting the right flags, and starts and sets the IPC registry which the client will use
        /// to communicate back the ports he will run on.
        /// </summary>
        public static void PrepareUnityAppForHosting()
        {
            if (_UnityIsReady)
            {
                return;
            }

            IntPtr handle = Win32APIs.GetActiveWindow();
            uint nStyle = (uint)Win32APIs.GetWindowLongPtr(handle, Win32APIs.GWL_STYLE);
            // WS_CLIPCHILDREN keeps the parent window from painting over the areas of its child
            // windows, such as a client window later embedded with SetWin32ParentingAndStyle.
            nStyle |= Win32APIs.WS.WS_CLIPCHILDREN;
            // The unchecked cast keeps the bit pattern when the style has its top bit set and so
            // does not fit a positive int.
            Win32APIs.SetWindowLongPtr(handle, Win32APIs.GWL_STYLE, new IntPtr(unchecked((int)nStyle)));

            // Clients reach this object by the name "IPCReg" through GetRemoteObject. As a
            // singleton, one instance serves every call.
            RemotingConfiguration.RegisterWellKnownServiceType(typeof(InterprocessRegistry), "IPCReg", WellKnownObjectMode.Singleton);

            _UnityIsReady = true;
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="InterprocessUtils.HostInterprocessHandle"/> class.
        /// </summary>
        /// <param name="serviceName">Service name.</param>
        public HostInterprocessHandle(string serviceName, string exePath) : base("host_" + serviceName)
        {
            this.HostProcess = Process.GetCurrentProcess();
            this.HostProcess.EnableRaisingEvents = true;

            HostInterprocessHandle.PrepareUnityAppForHosting();

            //will assign a free port number
            this.RegisterLocalCommChannel(0);

            // Must follow channel registration, because the registry keys handles by LocalPort,
            // which is only known once the channel is bound.
            InterprocessRegistry.RegisterHandle(this);

            ExePath = exePath;
        }
        /// <summary>
        /// Set once the client reports that it has finished starting up.
        /// </summary>
        public volatile bool IsClientRunning = false;
        /// <summary>
        /// Starts the remotable process.
        /// </summary>
        public void StartRemotableProcess()
        {
            this.ClientProcess = new Process();
            this.ClientProcess.StartInfo.FileName = ExePath;
            // -hp is this host's port, and -cp is the last port the client reported. That is 0 on
            // the first start, so the client picks a free port. On a restart it is the previous
            // client's port, because the handle keeps RemotePort. The client parses each value
            // with int.Parse.
            this.ClientProcess.StartInfo.Arguments = "-hp " + this.LocalPort + " -cp " + this.RemotePort + " -i " + Process.GetCurrentProcess().Id + " -w " + InterprocessHandle.OwnWindowHandle + " -loglvl " + (int)Logger.CurrentLogging;
            if (ChildShouldLogToOwnFile)
            {
                this.ClientProcess.StartInfo.Arguments += " -logfile";
            }
            Logger.Log("Starting service: " + this.ServiceName);
            // Shell execution must be off for CreateNoWindow to have an effect.
            this.ClientProcess.StartInfo.UseShellExecute = false;
            this.ClientProcess.StartInfo.CreateNoWindow = CreateNoWindow;

            //set up the correct window visibility flag.
            SetWindowsVisibility();
            // Exited is hooked before Start, so even an immediate crash reaches OnChildExited.
            this.ClientProcess.EnableRaisingEvents = true;
            this.ClientProcess.Exited += this.OnChildExited;
            this.ClientProcess.Start();

            // Logged at Error so it passes the default Warn filter.
            Logger.Log("Service: "+ this.ServiceName +" started process, waiting for ready signal.",Logger.LogLevel.Error);
            //wait until the remote sets this to true
            while (!this.IsClientRunning && (this.RestartChildIfCrashes || this.ClientProcess != null))
            {
                // Polls every 10 ms until the registry sets IsClientRunning from a remoting
                // thread, which is why the field is volatile. The loop also ends if the child dies
                // while restarts are off, since OnChildExited then nulls ClientProcess. With
                // restarts on, it keeps waiting for a replacement.
                Thread.Sleep(10);
            }
            Logger.Log("Service: " + this.ServiceName + " process started and ready",Logger.LogLevel.Error);
        }
        /// <summary>
        /// Handles exited event for child process.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        public void OnChildExited(object sender, EventArgs e)
        {
            // Subscribers hear about every exit, including one caused by ShutDownRemotableProcess.
            if (this.OnChildProcessClosed != null)
            {
                this.OnChildProcessClosed();
            }

            this.ClientProcess = null;
            this.IsClientRunning = false;

            Logger.Log("Child proces died for service: " + this.ServiceName + ". " + (this.RestartChildIfCrashes ? "Restarting..." : "Doing nothing!!!"));

            //Restart the client only if we're set up to.
            if (this.RestartChildIfCrashes)
            {
                // Example with the limit of 6: crashes occur at 0, 10, 20, 30, 40, 50 and 55
                // seconds. The seventh entry raises the count to 7, so the entry at 0 is dropped
                // and the oldest left is 10. Since 55 - 10 = 45 seconds is under 60, restarting
                // stops. The first six crashes always restart.
                this.lastRestarts.Add(DateTime.Now);
                if (this.lastRestarts.Count > MAX_RESTARTS_PER_MINUTE)
                {
                    this.lastRestarts.RemoveAt(0);
                    if ((DateTime.Now - this.lastRestarts[0]).TotalSeconds < 60)
                    {
                        // Cleared so later exits no longer restart and the wait loop in
                        // StartRemotableProcess can end.
                        RestartChildIfCrashes = false;
                        if (CrashUnityCall != null)
                            CrashUnityCall();
                        return;
                    }
                }

                // Runs on the thread that raised Exited and blocks it until the new client reports
                // ready.
                this.StartRemotableProcess();

                if (this.OnChildProcessRestarted != null)
                {
                    this.OnChildProcessRestarted();
                }
            }
        }
        /// <summary>
        /// Shut down the remotable process.
        /// </summary>
        public void ShutDownRemotableProcess()
        {
            if (this.ClientProcess != null)
            {
                Logger.Log("Manually closing service " + this.ServiceName);
                // Cleared before Kill, so the Exited event that Kill triggers does not start a new
                // child.
                this.RestartChildIfCrashes = false;

                this.ClientProcess.Kill();
                this.ClientProcess = null;
                this.IsClientRunning = false;
            }
        }

        #endregion
        #region DELEGATES
        public delegate void ChildProcessClosedDelegate();
        public delegate void ChildProcessRestartedDelegate();
        #endregion

        #region STYLES
        private void SetWindowsVisibility()
        {
            // StartRemotableProcess always creates the process before calling this, so the guard
            // only matters for other callers.
            if (this.ClientProcess == null)
            {
                return;
            }

            switch (this.windowsVisibility)
            {
                // Leaves StartInfo.WindowStyle at its default.
                case WindowsVisibility.useDefault:
                    break;
                case WindowsVisibility.hidden:
                    this.ClientProcess.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    break;
                case WindowsVisibility.normal:
                    this.ClientProcess.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
                    break;
                case WindowsVisibility.maximized:
                    this.ClientProcess.StartInfo.WindowStyle = ProcessWindowStyle.Maximized;
                    break;
                case WindowsVisibility.minimized:
                // MinimizeChildWindow launches the same way as minimized.
                case WindowsVisibility.MinimizeChildWindow:
                    this.ClientProcess.StartInfo.WindowStyle = ProcessWindowStyle.Minimized;
                    break;
            }
        }

        public enum WindowsVisibility
        {
            useDefault,
            hidden,
            maximized,
            minimized,
            normal,
            MinimizeChildWindow
        }
        #endregion

        /// <summary>
        /// Six restarts are allowed within any 60 seconds; see OnChildExited.
        /// </summary>
        private const int MAX_RESTARTS_PER_MINUTE = 6;

        public delegate void OnCrashUnity();

        static OnCrashUnity CrashUnityCall;
    }
}
