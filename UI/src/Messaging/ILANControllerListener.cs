/*
 * Declares a callback through which a LAN message arrives as text.
 */
using System.Net.Sockets;
using System.Timers;
using System.Collections.Concurrent;
using UnityEngine;


namespace Messaging
{
    public interface ILANControllerListener
    {
        void DidReceiveLANMessage(string message); 
    }
}
