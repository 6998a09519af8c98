/*
 * Lives in the host and receives the client's calls. The host publishes it as the "IPCReg"
 * remoting singleton, and each HostInterprocessHandle files itself in a static table by its local
 * port. A starting client first sends its own port, which becomes the handle's RemotePort. It
 * later reports that it is ready, which sets IsClientRunning and ends the host's wait.
 */
using System.Collections.Generic;

namespace InterprocessUtils
{
    /// <summary>
    /// Interprocess registry service. Remotely accessible. Handles the port announcement..
    /// </summary>
    public class InterprocessRegistry:MarshalByRefCustom, IInterprocessRegistry
    {
        /// <summary>
        /// Static, so the remoting instance and RegisterHandle share one table. A later handle on
        /// the same port replaces the earlier one.
        /// </summary>
        static Dictionary<int, HostInterprocessHandle> reg = new Dictionary<int, HostInterprocessHandle>();
        /// <summary>
        /// Registers the host handle.
        /// </summary>
        /// <param name="handle">Handle.</param>
        public static void RegisterHandle(HostInterprocessHandle handle)
        {
            Logger.Log("Registering Host IPC on port: " + handle.LocalPort);

            reg[handle.LocalPort] = handle;
        }
        /// <summary>
        /// Tells the host the client is ready to be acknolwedged.
        /// </summary>
        /// <param name="hostPort">Host port on which the host process runs..</param>
        /// <param name="clientPort">Client port on which the client process runs.</param>
        public void NotifyChildProcessStarted(int hostPort, int clientPort)
        {
            Logger.Log("Notify child process started. HostPort: " + hostPort + " ClientPort: " + clientPort);

            if (!reg.ContainsKey(hostPort))
            {
                Logger.Log("NO HOST IPC REGISTERED!");
            }
            // Gives the host handle the client's port, so the host can call objects the client
            // publishes.
            reg[hostPort].RegisterRemoteCommChannel(clientPort);
        }
        public void NotifyAllAdvertisingIsDone(int hostPort)
        {
            Logger.Log("Notify child process started. HostPort: " + hostPort);

            if (!reg.ContainsKey(hostPort))
            {
                Logger.Log("NO HOST IPC REGISTERED!");
            }
            // Written from a remoting thread; the volatile field lets the host's polling loop see
            // the change.
            reg[hostPort].IsClientRunning=true;
        }
    }
    /// <summary>
    /// Interface for remote notification class.
    /// </summary>
    public interface IInterprocessRegistry
    {
        /// <summary>
        /// Tells the host the client is ready to be acknolwedged.
        /// </summary>
        /// <param name="hostPort">Host port on which the host process runs..</param>
        /// <param name="clientPort">Client port on which the client process runs.</param>
        void NotifyChildProcessStarted(int hostPort, int clientPort);
        /// <summary>
        /// Tells the host the service is ready.
        /// </summary>
        /// <param name="hostPort">Host port.</param>
        void NotifyAllAdvertisingIsDone(int hostPort);
    }
}
