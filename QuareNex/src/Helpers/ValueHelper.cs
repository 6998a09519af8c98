/*
 * Reads a byte as an int, either as 0 to 255 or as a two's-complement value from -128 to 127.
 */
using System;

namespace QuareNex.Helpers
{
    static class ValueHelper
    {
        internal static int ConvertToUnsigned(byte b)
        {
            return BitConverter.ToInt16 ( new byte[] { b, 0 }, 0 );
        }



        internal static int ConvertToSigned ( byte b )
        {
            int ret = b;
            if (ret > 127)
            {
                // For 200 this gives 0 - (256 - 200) = -56.
                ret = 0 - ( 256 - ret );
            }

            return ret;
        }
    }
}
