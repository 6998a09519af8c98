/*
 * Starts a child process's side of the link. It reads the host's ports, process id and window
 * handle from the command line and decides whether the process runs standalone. It then opens its
 * own loopback channel and, when remoted, reports its port to the host's registry. When remoted it
 * also watches the host process and kills itself if the host exits. Once the client has published
 * its own remote objects, it must call NotifyAllAdvertisingIsDone, because the host's
 * StartRemotableProcess blocks until that call sets IsClientRunning.
 */
using System;
using System.Diagnostics;

namespace InterprocessUtils
{
    /// <summary>
    /// In the client class we must get the ports, windows ID, allow standalone execution 
    /// or register as partner for a host. 
    /// 
    /// For this:
    /// - we must know the port we run on (we'll assign this)
    /// - we must set after creating the client which will be his remote port
    /// - we must get the remote port from the host
    /// - we must get the occupied port from the host
    /// </summary>
    public class ClientInterprocessHandle : InterprocessHandle
    {
        /// <summary>
        /// Used when the caller passes no flag, so by default a process started without host
        /// arguments kills itself.
        /// </summary>
        private const bool DefaultAllowStandalone = false;
        
        public IntPtr HostWindowHandle { get; protected set; }

        public bool IsStandaloneExecution { get; private set; }

        public ClientInterprocessHandle(string serviceName, bool allowStandaloneExecution = DefaultAllowStandalone) : base("client_" + serviceName)
        {
            //read arguments
            string[] args = Environment.GetCommandLineArgs();

            int hostPort = 0;
            int hostProcessId = 0;
            int clientPort = 0;
            IntPtr hwnd = IntPtr.Zero;

            // Set first so that an exception thrown part way through parsing still leaves the
            // process standalone.
            IsStandaloneExecution = true;

            try
            {
                // Starts at 1 because the first entry is the executable path. Each flag reads its
                // value with args[++i]. A flag given as the last argument therefore throws
                // IndexOutOfRangeException, and a non-numeric value throws FormatException; both
                // land in the catch below.
                for (int i = 1; i < args.Length; ++i)
                {
                    if (args[i] == "-hp")
                    {
                        hostPort = int.Parse(args[++i]);
                    }
                    else if (args[i] == "-cp")
                    {
                        clientPort = int.Parse(args[++i]);
                    }
                    else if (args[i] == "-i")
                    {
                        hostProcessId = int.Parse(args[++i]);
                    }
                    else if (args[i] == "-w")
                    {
                        // The handle arrives as a decimal int, because the host writes
                        // OwnWindowHandle into its argument string.
                        hwnd = new IntPtr(int.Parse(args[++i]));
                    }
                    else if (args[i] == "-loglvl")
                    {
                        Logger.CurrentLogging = (Logger.LogLevel)int.Parse(args[++i]);
                    }
                    else if (args[i] == "-logfile")
                    {
                        // This flag takes no value, so i is not advanced.
                        Logger.EnableRedirectConsoleToFile();
                    }
                }

                // Remoted only when the window handle, host port and host process id are all
                // non-zero. clientPort may stay 0, which makes RegisterLocalCommChannel pick a
                // free port. Example: "-hp 5000 -i 1234 -w 655" runs remoted on a free local port,
                // while dropping "-i 1234" makes it standalone.
                IsStandaloneExecution = (hwnd == IntPtr.Zero) || (hostPort == 0) || (hostProcessId == 0);
            }
            catch (Exception ex)
            {
                Logger.Log("Failed to parse arguments. Assume standalone execution.");
                this.IsStandaloneExecution = true;

                hostPort=0;
                hostProcessId=0;
                hwnd=IntPtr.Zero;
                clientPort=0;
            }

            // Killing the process here means a component that forbids standalone use never reaches
            // channel registration.
            if ((allowStandaloneExecution == false) && (IsStandaloneExecution == true))
            {
                Logger.Log("This component cannot be started directly.");
                Process.GetCurrentProcess().Kill();
            }

            if (IsStandaloneExecution == true)
            {
                Logger.Log("Starting service (standalone).");
            }
            else
            {
                Logger.Log("Starting service (remoted). Params: " + Environment.CommandLine);

                HostWindowHandle = hwnd;

                ClientProcess = Process.GetCurrentProcess();
                ClientProcess.EnableRaisingEvents = true;

                HostProcess = Process.GetProcessById(hostProcessId);
                HostProcess.EnableRaisingEvents = true;
                // With EnableRaisingEvents set, Exited fires when the host dies, and
                // OnParentExited then kills this process.
                HostProcess.Exited += this.OnParentExited;
                Logger.Log("Registered OnParentExit event. This process will kill itself when the parent process dies.");

                // The host port becomes this client's RemotePort, which GetRemoteObject needs in
                // order to reach the host's registry.
                this.RegisterRemoteCommChannel(hostPort);
            }

            // Registered in both modes. It must come before the notification below, which sends
            // LocalPort.
            this.RegisterLocalCommChannel(clientPort);

            if (this.IsStandaloneExecution == false)
            {
                Logger.Log("Acquiring remote IPC handle registry");
                var reg = (IInterprocessRegistry)this.GetRemoteObject(typeof(IInterprocessRegistry), "IPCReg");
                // Tells the host which port this client listens on. The registry finds the host
                // handle by the host port and stores the client port as that handle's RemotePort.
                reg.NotifyChildProcessStarted(this.RemotePort, this.LocalPort);
                Logger.Log("port notified");
            }
        }
        /// <summary>
        /// Raises the parent exited event.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        public void OnParentExited(object sender, EventArgs e)
        {
            Logger.Log("Parent process closed. Force killing service...");
            Process.GetCurrentProcess().Kill();
        }
        /// <summary>
        /// Notifies that all the work is done and the client is alive
        /// </summary>
        public void NotifyAllAdvertisingIsDone()
        {
            // Does nothing when standalone, as there is no host registry to call. Otherwise this
            // releases the host's wait in StartRemotableProcess.
            if (this.IsStandaloneExecution == false)
            {
                var reg = (IInterprocessRegistry)this.GetRemoteObject(typeof(IInterprocessRegistry), "IPCReg");
                reg.NotifyAllAdvertisingIsDone(this.RemotePort);
                Logger.Log("advertising notified");
            }
        }
    }
}
