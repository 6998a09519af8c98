/*
 * Shares messages between app instances on the local network by UDP broadcast, and also delivers
 * every sent message to the local listener. Sending stores the packet's guid with an empty value,
 * so the copy that comes back through DidReceiveData is recognized and discarded, while messages
 * from other instances are stored under their guid. DidReceiveData runs on the messenger's receive
 * thread and Tick drains the store, so both lock receivedPackages. Tick delivers only messages
 * whose guid contains the current project ID. All delivery is suppressed for one second after
 * initialization or after execution stops.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

namespace Messaging
{
    public class LANController : IUDPMessengerDelegate
    {
        /// <summary>
        /// JSON keys used when building outgoing packets, written with their quotes included.
        /// </summary>
        public const string UdpLanBroadcastMessageKey = "\"message\"";
        public const string UdpLanBroadcastTimeStampKey = "\"timestamp\"";
        public const string UdpLanBroadcastGuidKey = "\"guid\"";

        /// <summary>
        /// Seconds after the stand-still timestamp during which messages are not passed to the
        /// listener.
        /// </summary>
        public const int UdpLanBroadcastStopMessageTimeThresholdSeconds = 1;
        private const int ReceivePort = 61557;
        private bool initialized = false;
        private IUDPMessenger UDPMessenger;

        /// <summary>
        /// Reset when sockets are initialized and when execution stops; NotifyDelegateOnMessage
        /// measures its quiet period from this value.
        /// </summary>
        private DateTime standStillUntilTimeStamp;

        public ILANControllerListener Listener { get; set; }

        private static LANController instance;
        public static LANController Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new LANController();
                }

                return instance;
            }
        }

        /// <summary>
        /// Maps a packet guid to its message text; an empty value marks a guid this instance sent
        /// itself and whose echo has not arrived yet.
        /// </summary>
        private Dictionary<string, string> receivedPackages = new Dictionary<string, string>();

        /// <summary>
        /// Built lazily by Instance; the constructor opens the sockets at once, so the first use of
        /// Instance starts listening.
        /// </summary>
        private LANController()
        {
            NotificationCenter.Instance.ExecutionWasStopped += RecordStandStillUntilTimestamp;
            Initialize();
        }
        
        private void OnDestroy()
        {
            CloseSockets();
        }

        public void Pause()
        {
            CloseSockets();
        }

        public void CloseSockets()
        {
            // Pause goes through here; initialized is reset, so a later Initialize call opens a
            // new messenger.
            UDPMessenger.Close();

            initialized = false;
        }

        public void Initialize()
        {
            if (!initialized)
            {
                standStillUntilTimeStamp = DateTime.Now;

                // A fresh messenger is created on every initialization, replacing the one closed
                // by CloseSockets.
                UDPMessenger = new UDPMessengerFactory().CreateMessenger();

                try
                {
                    UDPMessenger.Initialize(ReceivePort, this);
                    initialized = true;
                }
                catch (Exception e)
                {
                    // On failure initialized stays false: broadcasts are then skipped but local
                    // delivery still happens, and the next Initialize call tries again.
                    Debug.LogError("UDP messenger initialization failed: " + e);
                }
            }
        }

        public void Tick()
        {
            lock (receivedPackages)
            {
                // check received messages to send 
                if (receivedPackages.Count > 0)
                {
                    // Keys are collected and removed after the loop, because a Dictionary cannot
                    // be changed while it is being enumerated.
                    List<string> processedMessages = new List<string>();
                    foreach (KeyValuePair<string, string> keyPair in receivedPackages)
                    {
                        // Own pending entries have an empty value and are skipped. Guids begin
                        // with the sending project's ID and the check is a substring match, so
                        // messages for other projects stay in the store.
                        if (keyPair.Value != "" && keyPair.Key.Contains(Managers.AppManager.Instance.CurrentProjectID.ToString()))
                        {
                            NotifyDelegateOnMessage(keyPair.Value);
                            processedMessages.Add(keyPair.Key);
                        }
                    }

                    // cleaning the records
                    foreach (string processedMessage in processedMessages)
                    {
                        receivedPackages.Remove(processedMessage);
                    }
                }
            }

        }

        public void DidReceiveData(byte[] data)
        {
            // Decodes the whole datagram as UTF-8 JSON; a packet missing any of the three expected
            // keys comes back null and is dropped.
            string package = System.Text.Encoding.UTF8.GetString(data, 0, data.Length);
            var dataPackage = UnmarshallUDPDataPackage(package);
            if(dataPackage != null)
            {
                lock (receivedPackages)
                {
                    string guid = dataPackage["guid"].GetString();
                    // The echo of this instance's own broadcast matches a guid stored with an
                    // empty value and only clears that entry; any other packet stores or
                    // overwrites its message under its guid.
                    if(receivedPackages.ContainsKey(guid) && receivedPackages[guid] == "")
                    {
                        receivedPackages.Remove(guid);
                    } 
                    else
                    {
                        receivedPackages[guid] = dataPackage["message"].GetString();
                    }
                }
            }
        }

        private void RecordStandStillUntilTimestamp(object sender, EventArgs e)
        {
            standStillUntilTimeStamp = DateTime.Now;
        }

        public void SendBroadcastMessage(string message)
        {
            if (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork && initialized)
            {
                // The project ID prefix is what Tick matches on receiving instances; the new Guid
                // makes each send unique.
                string gUID = Managers.AppManager.Instance.CurrentProjectID.ToString() + Guid.NewGuid().ToString();
                lock (receivedPackages)
                {
                    // Registered before the send, so an echo that arrives quickly is already
                    // recognized.
                    receivedPackages.Add(gUID, "");
                }
                var dataPacket = MarshallUDPDataPackageMessage(message, gUID);
                byte[] data = System.Text.Encoding.UTF8.GetBytes(JSONSerializer.JSONNodeToString(dataPacket, false));
                UDPMessenger.SendData(data);
            } 
            else
            {
                Debug.Log("Throws away LAN message before broadcasting it while not on a WiFi. Broadcasts only on same device");
            }
            // Runs in both branches, so the sender's own listener gets the message once, subject
            // to the stand-still window.
            NotifyDelegateOnMessage(message);
        }

        #region Private methods

        private Dictionary<string, JSONNode> UnmarshallUDPDataPackage(string data)
        {
                JSONNode json = JSONSerializer.ParseJSON(data);
                if(json != null)
                {
                    var dataPackage = json.GetDictionary();
                    // The timestamp has to be present but is not read on the receiving side.
                    if(dataPackage.ContainsKey("guid") && dataPackage.ContainsKey("timestamp") && dataPackage.ContainsKey("message"))
                {
                        return dataPackage;
                    } 
                    else
                    {
                        Debug.LogWarning("Throws away received UDP package while it is malformed - missing expected keys");
                    }
                }
                return null;
        }

        private JSONNode MarshallUDPDataPackageMessage(string message, string guid)
        {
            string timeStamp;
            // The timestamp is the current time converted to UTC and formatted with the default
            // DateTime string format.
            DateTime utcTime = DateTime.Now;
            utcTime = utcTime.ToUniversalTime();
            timeStamp = utcTime.ToString();

            Dictionary<string, object> dataPackage = new Dictionary<string, object>();
            dataPackage.Add(LANController.UdpLanBroadcastGuidKey, guid);
            dataPackage.Add(LANController.UdpLanBroadcastTimeStampKey, timeStamp);
            dataPackage.Add(LANController.UdpLanBroadcastMessageKey, message);

            JSONNode json = JSONSerializer.ConvertDictionaryToJSONNode(dataPackage);
            // A failed conversion is logged and null is returned to the caller.
            if (json == null)
            {
                Debug.LogWarning("Error marshalling an UDP package");
            }
            return json;
        }
        
        private void NotifyDelegateOnMessage(string message)
        {
            // Don't send the message if the app has been closed after some time to avoid loop. True timeout is indetermined
            if (DateTime.Now.Subtract(standStillUntilTimeStamp).TotalSeconds <= UdpLanBroadcastStopMessageTimeThresholdSeconds)
            {
                return;
            }

            if (Listener != null)
            {
                Listener.DidReceiveLANMessage(message);
            }
        }
        #endregion
    }
}
