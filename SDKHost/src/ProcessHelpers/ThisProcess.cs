/*
 * Resolves the file path of the running program. It tries the entry assembly's location first,
 * then the app domain's base directory joined with its friendly name, then the executing
 * assembly's location, and throws IOException when none of these exists on disk.
 */
using System;
using System.IO;
using System.Reflection;

namespace ProcessHelpers
{
    internal class ThisProcess
    {
        public static string FileName()
        {
            Assembly entryAssembly;
            // The entry assembly is null when managed code was started from an unmanaged host, so
            // the calling assembly is used in that case.
            if(Assembly.GetEntryAssembly() == null)
            {
                entryAssembly = Assembly.GetCallingAssembly();
            }
            else
            {
                entryAssembly = Assembly.GetEntryAssembly();
            }

            if (entryAssembly.CodeBase.StartsWith("http://"))
            {
                throw new IOException("Deployed from URL");
            }

            if (File.Exists(entryAssembly.Location))
            {
                return entryAssembly.Location;
            }
            
            if (File.Exists(AppDomain.CurrentDomain.BaseDirectory + AppDomain.CurrentDomain.FriendlyName))
            {
                return AppDomain.CurrentDomain.BaseDirectory + AppDomain.CurrentDomain.FriendlyName;
            }
            
            if (File.Exists(Assembly.GetExecutingAssembly().Location))
            {
                return Assembly.GetExecutingAssembly().Location;
            }

            throw new IOException("Assembly not found");
        }
    }
}
