/*
 * Builds a full GUID from a short one, and pulls the first braced GUID out of a device id string.
 */
using System;
using System.Text.RegularExpressions;

namespace QuareNex.Helpers
{
    static class GuidHelper
    {
        internal static Guid GetFullGuid(string shortGuid)
        {
            // shortGuid must be four hex digits so that the first group has eight; otherwise the
            // Guid constructor throws.
            return new Guid ( "0000" + shortGuid + "-1212-efde-1523-785feabcd123" );
        }

        internal static string FromDevIdToStdServiceGuid (string devId)
        {
            string serviceGuid = "";

            string pattern = @"\{[0-9A-F]{8}-[0-9A-F]{4}-[0-9A-F]{4}-[0-9A-F]{4}-[0-9A-F]{12}\}";

            MatchCollection matches = Regex.Matches(devId, pattern, RegexOptions.IgnoreCase);

            foreach(Match m in matches)
            {
                serviceGuid = m.Value;
                serviceGuid = serviceGuid.Substring(1, serviceGuid.Length - 2);
                // Only the first match is kept; with no match the result stays "".
                break;
            }

            return serviceGuid;
        }
    }
}
