/*
 * Holds the state both ends of a link share: the client and host processes, the service name, a
 * local loopback TCP remoting channel and the base URL of the peer's channel.
 * RegisterLocalCommChannel binds this process's channel and records LocalPort.
 * RegisterRemoteCommChannel records the peer's port, so GetRemoteObject can build proxies to
 * objects the peer publishes by name. The first handle constructed captures the window handle once
 * per process in a static field.
 */
using System;
using System.Diagnostics;
using System.Collections;

using System.Runtime.Serialization.Formatters;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Remoting.Services;


using System.Diagnostics.CodeAnalysis;

namespace InterprocessUtils
{
    /// <summary>
    /// Responsible for back end comms
    /// 
    /// Opens a port on a local channel.
    /// Remote classes are shared over this channel and accessed using the Activator class.
    /// </summary>
    public class InterprocessHandle : MarshalByRefCustom
    {
        /// <summary>
        /// Shared by every handle in the process; zero means not yet captured.
        /// </summary>
        private static IntPtr _ownWindowHandle = IntPtr.Zero;

        /// <summary>
        /// Gets the child (client) process
        /// </summary>
        public Process ClientProcess { get; protected set; }
        /// <summary>
        /// Gets the host process, which started the child
        /// </summary>
        public Process HostProcess { get; protected set; }
        /// <summary>
        /// Gets the handle of our own window
        /// </summary>
        public static IntPtr OwnWindowHandle
        {
            get { return InterprocessHandle._ownWindowHandle; }
            private set { InterprocessHandle._ownWindowHandle = value; }
        }
        /// <summary>
        /// Gets the name the service is registered under (host client process id, process name etc.)
        /// </summary>
        public string ServiceName { get; private set; }
        /// <summary>
        /// Gets the local port for this channel
        /// </summary>
        public int LocalPort { get; protected set; }
        /// <summary>
        /// Gets the remote port for this channel
        /// </summary>
        public int RemotePort { get; protected set; }

        protected string ExePath;
        /// <summary>
        /// Initializes a new instance of the <see cref="InterprocessUtils.InterprocessHandle"/> class and sets the 
        /// Window handle. Child classes will set up the right process and execution order for the creation of this base class.
        /// </summary>
        /// <param name="serviceName">Service name.</param>
        protected InterprocessHandle(string serviceName)
        {
            if (InterprocessHandle.OwnWindowHandle == IntPtr.Zero)
            {
                // GetActiveWindow answers for the calling thread, so the value depends on which
                // thread builds the first handle.
                InterprocessHandle.OwnWindowHandle = Win32APIs.GetActiveWindow();
            }
            this.ServiceName = serviceName;
        }

        protected string RemoteBaseUrl;
        /// <summary>
        /// Registers the local communication channel.
        /// If port = 0 is sent, a free port is searched for automatically.
        /// Always returns the port the communication channel was registered on (searched one or requested one).
        /// </summary>
        /// <returns>The local comm channel.</returns>
        /// <param name="port">Port requested for communication channel.</param>
        protected int RegisterLocalCommChannel(int port)
        {
            Logger.Log("Registering local comm channel on port: " + port);

            try
            {
                BinaryClientFormatterSinkProvider clientProv = new BinaryClientFormatterSinkProvider();
                BinaryServerFormatterSinkProvider serverProv = new BinaryServerFormatterSinkProvider();
                // Full filtering lets remote calls carry types beyond the low level, such as
                // references to MarshalByRefObject instances.
                serverProv.TypeFilterLevel = TypeFilterLevel.Full;

                Hashtable properties = new Hashtable();
                // A fresh GUID name lets several channels be registered in one process, because
                // ChannelServices rejects a second channel with the same name.
                properties["name"] = Guid.NewGuid().ToString();
                // This and bindTo keep the channel to the loopback interface.
                properties["rejectRemoteRequest"] = true;
                properties["bindTo"] = "127.0.0.1";
                // Port 0 lets the operating system choose a free port.
                properties["port"] = port;
                properties["typeFilterLevel"] = TypeFilterLevel.Full;
                properties["secure"] = true;

                TcpChannel channel = new TcpChannel(properties, clientProv, serverProv);
                ChannelServices.RegisterChannel(channel, false);

                // Reads the bound port back from the channel's first URI, so a request for port 0
                // returns the port actually chosen. For a URI ending in :51234, the result is
                // 51234.
                this.LocalPort = new Uri(((ChannelDataStore)channel.ChannelData).ChannelUris[0]).Port;
            }
            catch (Exception ex)
            {
                Logger.Log(ex.Message);
                Logger.Log(ex.StackTrace);

                throw ex;
            }

            Logger.Log("Registered local comm channel on port: " + this.LocalPort);

            return this.LocalPort;
        }
        /// <summary>
        /// Registers the remote communication channel.
        /// </summary>
        /// <param name="remotePort">Port.</param>
        public void RegisterRemoteCommChannel(int remotePort)
        {
            Logger.Log("Set remote comm url to port: " + remotePort);

            // Only stores the port and URL; nothing is contacted until a proxy from
            // GetRemoteObject is used.
            this.RemotePort = remotePort;

            this.RemoteBaseUrl = "tcp://127.0.0.1:" + this.RemotePort + "/";
        }
        /// <summary>
        /// Gets the remote object of the specified type and name.
        /// </summary>
        /// <returns>The remote object.</returns>
        /// <param name="type">Type.</param>
        /// <param name="name">Name.</param>
        public object GetRemoteObject(Type type, string name)
        {
            // Zero means no peer port has been set, so null is returned instead of a proxy.
            if (this.RemotePort == 0)
            {
                Logger.Log("[" + this.ServiceName + "] Remote port is not set. Cannot acuire object of type: " + type.ToString());
                return null;
            }

            try
            {
                // Activator.GetObject builds a proxy without contacting the peer, so an
                // unreachable peer shows up only when a method is called on the result.
                return Activator.GetObject(type, this.RemoteBaseUrl + name);
            }
            catch (Exception ex)
            {
                Logger.Log(ex.Message);
                Logger.Log(ex.StackTrace);

                throw ex;
            }
        }
    }
}
