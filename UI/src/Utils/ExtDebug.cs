/*
 * Writes a Unity console log tagged with the caller's line, member and file name, which the
 * compiler fills in through caller-info attributes.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Utils
{
    public class ExtDebug
    {
        public static void Log(string message,
            [CallerLineNumber] int lineNumber = 0,
            [CallerMemberName] string method = null,
            [CallerFilePath] string file = null)
        {
            // Only the file name is kept, and its directory path is dropped.
            if (file != null)
            {
                // Strip the path of the file 
                file = System.IO.Path.GetFileName(file);
            }

            Debug.Log("|ExtDebug| " + message + " [line "+ lineNumber + " in " + method + "() from " + file + " ]");
        }
    }
}
