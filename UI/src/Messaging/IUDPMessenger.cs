/*
 * Defines a UDP messenger: initialize with a receive port and delegate, send bytes, close; the
 * delegate gets raw bytes.
 */
using System;
using System.Net.Sockets;

namespace Messaging
{
	public interface IUDPMessengerDelegate
	{
		void DidReceiveData(byte[] data);
	}

	public interface IUDPMessenger
	{
		void Initialize(Int32 receivePort, IUDPMessengerDelegate messengerDelegate);
		void Close();
		void SendData(byte[] data);
	}
}
