/*
 * Pulls a device's hardware address out of a Windows device id string, or formats a numeric
 * Bluetooth address the same way. FromDeviceId picks the parser from the "BluetoothLE" prefix.
 * Both parsers log each step through SdkLogger and throw a plain Exception when the id does not
 * have the expected shape. The BLE path returns hex digits without colons.
 */
using QuareNex.Generic;
using System;
using Windows.Devices.Enumeration;

namespace QuareNex.Helpers
{
    static class DeviceId
    {
        private const string Tag = "DeviceId";

        /// <summary>
        /// Splits on '#' into exactly four parts, then splits the second part on '_' into exactly
        /// two, and returns the second piece; for example "A#B_C#D#E" gives "C".
        /// </summary>
        private static string FromLongDeviceId ( string longDeviceId )
        {
            SdkLogger.I( Tag, $"[FromLongDeviceId]: longDeviceId = {longDeviceId}" );

            string[] tokensOne = longDeviceId.Split( new string[] { "#" }, StringSplitOptions.None );
            if ( ( tokensOne ).Length != 4)
            {
                SdkLogger.I ( Tag, $"[FromLongDeviceId]: Invalid token count for '#' = #{tokensOne.Length}, should have been 4" );

                throw new Exception ( "[DeviceId.FromLongDeviceId] Invalid token count for # for string = " + longDeviceId );
            }

            string[] tokensTwo = tokensOne[1].Split ( new string[] { "_" }, StringSplitOptions.None );
            if ( ( tokensTwo ).Length != 2 )
            {
                SdkLogger.I ( Tag, $"[FromLongDeviceId]: Invalid token count for '_' = #{tokensTwo.Length}, should have been 2" );

                throw new Exception ( "[DeviceId.FromLongDeviceId] Invalid token count for '_' = #" +
                    tokensTwo.Length
                    + " , should have been 2, for string = " + tokensOne[1] );
            }

            string id = tokensTwo[1];
            SdkLogger.I ( Tag, $"[FromLongDeviceId]: return ID (mac address) = {id}" );

            return id;
        }


        /// <summary>
        /// Only the text between the first and second '-' is used, so any later '-' segments are
        /// ignored.
        /// </summary>
        private static string FromBLEDeviceId ( string bleDeviceId )
        {
            SdkLogger.I ( Tag, $"[FromBLEDeviceId]: bleDeviceId = { bleDeviceId }" );

            string[] tokensOne = bleDeviceId.Split ( new string[] { "-" }, StringSplitOptions.None );
            if ( (tokensOne).Length < 2 )
            {
                SdkLogger.I ( Tag, $"[FromBLEDeviceId]: [DeviceId.FromBLEDeviceId] Invalid token count for '-' = #{tokensOne.Length}, should have been > 1" );

                throw new Exception ( "[DeviceId.FromBLEDeviceId] Invalid token count for '-' = #" +
                    tokensOne.Length
                     + ", should have been > 1 for string = "
                     + bleDeviceId );
            }

            string macWithColons = tokensOne[1];

            SdkLogger.I ( Tag, $"[FromBLEDeviceId]: containsID = { macWithColons }" );


            // A trailing '#' suffix is cut off before the colon check, so "X-11:22:33:44:55:66#Y"
            // still yields six groups.
            if (macWithColons.Contains("#"))
            { 
                macWithColons = macWithColons.Split(new char[] { '#' })[0];
            }

            string[] tokensTwo = macWithColons.Split ( new string[] { ":" }, StringSplitOptions.None );
            if ( ( tokensTwo ).Length != 6 )
            {
                SdkLogger.I(Tag, $"[FromBLEDeviceId]: [DeviceId.FromBLEDeviceId] Invalid token count for : = #{tokensTwo.Length}, should have been 6");

                throw new Exception ( "[DeviceId.FromBLEDeviceId] Invalid token count for ':' = #" +
                    tokensTwo.Length
                    + ", should have been 6 for string = "
                    + macWithColons );
            }

            // Joining the six groups drops the colons: "11:22:33:44:55:66" becomes "112233445566".
            string macAddress = string.Join ("", tokensTwo );

            SdkLogger.I ( Tag, $"[FromBLEDeviceId]: macAddress = {macAddress}" );

            return macAddress;
        }

        /// <summary>
        /// Any id without the "BluetoothLE" prefix must match the four-part '#' layout, or it
        /// throws.
        /// </summary>
        public static string FromDeviceId(string deviceId )
        {
            if (deviceId.StartsWith ( "BluetoothLE" ))
            {
                return FromBLEDeviceId ( deviceId );
            }
            else
            {
                return FromLongDeviceId ( deviceId );
            }
        }

        /// <summary>
        /// "x12" gives lowercase hex left-padded to at least 12 digits, so 0xA becomes
        /// "00000000000a".
        /// </summary>
        public static string FromBLEAddress ( ulong address )
        {
            return address.ToString ( "x12" );
        }
    }
}
