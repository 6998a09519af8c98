/*
 * Sends and receives UDP broadcasts with two UdpClient instances. One is bound to the receive port
 * and listens; the other is unbound and sends to the broadcast address, or to the address in
 * LAN_BROADCAST_ADDRESS, on that same port. Receiving is a chain of asynchronous callbacks: each
 * one hands the datagram to the delegate and then starts the next receive. Close ends the chain,
 * because the pending receive then completes with ObjectDisposedException.
 */
using System;
using System.Net;
using System.Net.Sockets;

namespace Messaging
{
    public class MonoUDPMessenger : IUDPMessenger
    {
        private IPEndPoint ReceiveEndPoint;
        private UdpClient ReceiverUdpClient;
        private UdpClient SenderUdpClient;

        private int receivePort;
        private IUDPMessengerDelegate messengerDelegate;

        public void Initialize(int receivePort, IUDPMessengerDelegate messengerDelegate)
        {
            this.receivePort = receivePort;
            this.messengerDelegate = messengerDelegate;

            ReceiverUdpClient = new UdpClient(receivePort);
            SenderUdpClient = new UdpClient();

            // Only a starting value; EndReceive overwrites it with the sender's endpoint on each
            // packet.
            ReceiveEndPoint = new IPEndPoint(IPAddress.Broadcast, receivePort);

            ReceiverUdpClient.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            ReceiverUdpClient.EnableBroadcast = true;

            SenderUdpClient.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            // Broadcast must be enabled on the sending client for sends to the broadcast address.
            SenderUdpClient.EnableBroadcast = true;
            
            StartWatchingForUDPBroadcasts();
        }


        public void Close()
        {
            if (SenderUdpClient != null)
            {
                SenderUdpClient.Close();
            }
            if (ReceiverUdpClient != null)
            {
                ReceiverUdpClient.Close();
            }
        }


        public void SendData(byte[] data)
        {
            // The setting LAN_BROADCAST_ADDRESS points the broadcast at another address (the start: this machine).
            string address = Environment.GetEnvironmentVariable("LAN_BROADCAST_ADDRESS");
            // The variable is read on every send, and a non-empty value that is not an IP address
            // makes IPAddress.Parse throw. Sending to receivePort reaches any listener bound to
            // that port.
            IPEndPoint endpoint = new IPEndPoint(string.IsNullOrEmpty(address) ? IPAddress.Broadcast : IPAddress.Parse(address), receivePort);
            SenderUdpClient.BeginSend(data, data.Length, endpoint, new AsyncCallback(SendDataCallback), null);
        }

        #region Private methods

        private void StartWatchingForUDPBroadcasts()
        {
            if (ReceiverUdpClient != null)
            {
                ReceiverUdpClient.BeginReceive(new AsyncCallback(ReceiveDataCallback), null);
            }
        }

        private void ReceiveDataCallback(IAsyncResult ar)
        {
            if (ReceiverUdpClient != null)
            {
                Byte[] data;
                try
                {
                    data = ReceiverUdpClient.EndReceive(ar, ref ReceiveEndPoint);
                }
                catch (ObjectDisposedException)
                {
                    // The client was closed, so the loop stops without starting another receive.
                    return;
                }
                catch (SocketException)
                {
                    // A socket error skips this datagram but still falls through to start the next
                    // receive.
                    data = null;
                }

                if (messengerDelegate != null && data != null)
                {
                    try
                    {
                        // Exceptions from the delegate are caught, so one bad packet does not end
                        // the receive loop.
                        messengerDelegate.DidReceiveData(data);
                    }
                    catch (Exception e)
                    {
                        UnityEngine.Debug.LogWarning("Throws away a received UDP package that could not be handled: " + e);
                    }
                }

                if (ReceiverUdpClient != null)
                {
                    try
                    {
                        ReceiverUdpClient.BeginReceive(new AsyncCallback(ReceiveDataCallback), null);
                    }
                    catch (ObjectDisposedException)
                    {
                    }
                }
            }
        }

        private void SendDataCallback(IAsyncResult ar)
        {
            if (SenderUdpClient != null)
            {
                try
                {
                    // Completes the asynchronous send; a client closed in the meantime is ignored.
                    SenderUdpClient.EndSend(ar);
                }
                catch (ObjectDisposedException)
                {
                }
            }
        }

        #endregion
    }
}
