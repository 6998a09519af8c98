using System.Collections.Generic;

namespace ZenvaRio
{
    /// <summary>
    /// How a service reports its values, as the SDK host sends it: the mode of the IO, the unit
    /// of its values (the host's unit number), the change needed before a value is sent again,
    /// and whether values are sent at all.
    /// </summary>
    public class LEGOInputFormat
    {
        public int Mode { get; private set; }
        public int Unit { get; private set; }
        public int DeltaInterval { get; private set; }
        public bool NotificationsEnabled { get; private set; }

        public LEGOInputFormat(JSONNode jsonData)
        {
            Dictionary<string, JSONNode> nodeDict = jsonData.GetDictionary();
            Mode = JSONNodeUtil.GetNode("Mode", nodeDict).GetInt();
            Unit = JSONNodeUtil.GetNode("Unit", nodeDict).GetInt();
            DeltaInterval = JSONNodeUtil.GetNode("DeltaInterval", nodeDict).GetInt();
            NotificationsEnabled = JSONNodeUtil.GetNode("NotificationsEnabled", nodeDict).GetBool();
        }

        /// <summary>
        /// The host sends a missing format as null, which the parser turns into a node that
        /// holds no dictionary; that gives null here.
        /// </summary>
        internal static LEGOInputFormat FromJSON(JSONNode jsonData)
        {
            if (jsonData == null || jsonData.GetDictionary().Count == 0)
            {
                return null;
            }
            return new LEGOInputFormat(jsonData);
        }
    }
}
