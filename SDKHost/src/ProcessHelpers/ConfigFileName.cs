/*
 * Returns the path of an ".ini" file that sits beside the running executable and shares its base
 * name, so C:\Apps\Host.exe gives C:\Apps\Host.ini.
 */
using System.IO;

namespace ProcessHelpers
{
    internal static class ConfigFileName
    {
        public static string Get()
        {
            string applicationFilename = ThisProcess.FileName();
            string applicationPath = Path.GetDirectoryName(applicationFilename);
            string configFilename = Path.GetFileNameWithoutExtension(applicationFilename) + ".ini";

            string configFilenameWithPath = Path.Combine(applicationPath, configFilename);
            return configFilenameWithPath;
        }
    }
}
