/*
 * Implements the UDP messenger with no effect: nothing is opened, sent or ever received.
 */
using UnityEngine;

namespace Messaging
{
    public class DummyUDPMessenger : IUDPMessenger
    {
        public void Initialize(int receivePort, IUDPMessengerDelegate messengerDelegate) { }

        public void Close() { }

        public void SendData(byte[] data)
        {
        }
    }
}
