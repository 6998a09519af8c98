/*
 * Builds a read-only description of one attached I/O from a JSON object, copying the connect ID,
 * hub index and revision strings and casting the integer Type field to IOType.
 */
using System;
using System.Collections.Generic;

namespace ZenvaRio
{
    public class LEGOConnectInfo 
    {
        public string ConnectID { get; private set; }
        public string HubIndex { get; private set; }
        public string HardwareRevision { get; private set; }
        public string SoftwareRevision { get; private set; }
        public IOType Type { get; private set; }

        public LEGOConnectInfo(JSONNode jsonData)
        {
            Dictionary<string, JSONNode> nodeDict = jsonData.GetDictionary();
            ConnectID = JSONNodeUtil.GetNode("ConnectID", nodeDict).GetString();
            HubIndex = JSONNodeUtil.GetNode("HubIndex", nodeDict).GetString();
            HardwareRevision = JSONNodeUtil.GetNode("HardwareRevision", nodeDict).GetString();
            SoftwareRevision = JSONNodeUtil.GetNode("SoftwareRevision", nodeDict).GetString();
            // The cast does no range check, so an unlisted number yields an IOType value outside
            // the declared members.
            Type = (IOType)JSONNodeUtil.GetNode("Type", nodeDict).GetInt();
        }
    }
}
