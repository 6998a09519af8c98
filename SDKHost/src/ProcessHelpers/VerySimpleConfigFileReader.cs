/*
 * Reads a line-based configuration file into public fields, all in the constructor. Each line is
 * trimmed, and blank lines and lines starting with # are skipped. A bare keyword, matched without
 * regard to case, sets its flag, and a KEY=VALUE line sets the log level. Any failure to open or
 * read the file is printed and leaves the fields at their defaults, so a missing file means every
 * option is off.
 */
using System;
using System.IO;

namespace ProcessHelpers
{
    internal class VerySimpleConfigFileReader
    {
        /// <summary>
        /// Each string flag holds a fixed non-null text when its keyword appears and stays null
        /// otherwise; callers in this program only test these flags for null.
        /// </summary>
        public string showWindow;
        public string logToFile;
        public string logLevel;
        public string standaloneTestMode;
        public bool disableBluetoothRadioDongleCheck;

        void InterpretLine(string line)
        {
            var trimmedLine = line.Trim();

            if (string.IsNullOrEmpty(trimmedLine))
            {
                return;
            }

            const char COMMENT_CHAR = '#';
            
            if (COMMENT_CHAR == trimmedLine[0])
            {
                return; // ignore comments
            }

            var upperLine = trimmedLine.ToUpper();

            if ("SHOWWINDOW" == upperLine)
            {
                showWindow = "showWindow";
                return;
            }

            if ("LOGTOFILE" == upperLine)
            {
                logToFile = "logToFile";
                return;
            }

            if ("STANDALONETESTMODE" == upperLine)
            {
                standaloneTestMode = "standaloneTestMode";
                return;
            }

            if ("DISABLEBTRADIODONGLECHECK" == upperLine)
            {
                disableBluetoothRadioDongleCheck = true;
                return;
            }

            // The line is already upper case and spaces are removed here, so "logLevel = warn"
            // splits into ["LOGLEVEL", "WARN"] and logLevel becomes "WARN". A line with two equals
            // signs splits into three parts and is ignored.
            string[] split = upperLine.Replace(" ", string.Empty).Split('=');
            if(2 == split.Length)
            {
                if ("LOGLEVEL" == split[0])
                {
                    logLevel = split[1];
                }
            }
        }

        public VerySimpleConfigFileReader(string configFilename)
        {
            Console.WriteLine("Trying to read configFile: '{0}'", configFilename);

            try
            {
                // Create an instance of StreamReader to read from a file.
                // The using statement also closes the StreamReader.
                using (StreamReader sr = new StreamReader(configFilename))
                {
                    // Read and display lines from the file until the end of 
                    // the file is reached.
                    while (sr.Peek() >= 0)
                    {
                        string line = sr.ReadLine();
                        InterpretLine(line);
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("The file could not be read:");
                Console.WriteLine(e.Message);
            }      
        }
    }
}
