/*
 * Writes log lines to a text file opened in append mode and echoes each line to the console. A
 * one-slot semaphore serializes access: the open step and every write must take it, so lines are
 * written one at a time and only after the open step has finished. Each line is stamped with the
 * time elapsed since the file was opened.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace QuareNex.Generic
{
    public class SimpleFileLogWriter : Interfaces.ILogWriter
    {
        StreamWriter logFile;
        SemaphoreSlim semaphore;
        string logFilename;
        DateTime startTime;
        DateTime lastTime;

        public SimpleFileLogWriter(string filename = "QuareNexLogfile.txt")
        {
            logFilename = filename;
            semaphore = new SemaphoreSlim(1);
            OpenFile();
        }

        private async void OpenFile()
        {
            await semaphore.WaitAsync();
            try
            {
                logFile = File.AppendText(logFilename);
            }
            catch
            {
            }
            finally
            {
                // This runs in finally, so the start time is set and the semaphore is released
                // even when opening fails. In that case logFile stays null, and each later write
                // throws inside its own catch, so nothing reaches the file or the console.
                startTime = DateTime.Now;
                lastTime = startTime;
                semaphore.Release();
            }
        }

        public void WriteMessage(string message, LoggerLevel level)
        {
            var now = DateTime.Now;
            var sinceStart = now - startTime;
            // The elapsed time uses the TimeSpan "G" format, so a Warning logged 1.5 seconds after
            // start gives "[0:00:00:01.5000000] Warn: text".
            var line = string.Format("[{0}] {1}: {2}", sinceStart.ToString("G"), LevelToString(level), message);
            WriteToFileAsync(line, now);
        }

        async void WriteToFileAsync(string line, DateTime now)
        {
            await semaphore.WaitAsync();
            lastTime = now;
            await Task.Run(() => {
                try
                {
                    logFile.WriteLine(line);
                    logFile.Flush();
                    Console.WriteLine(line);
                }
                catch (Exception)
                {
                }
                finally
                {
                    // The semaphore is released inside the background task after the flush, so the
                    // next writer waits until this line has been written to the file.
                    semaphore.Release();
                }
            });
        }

        string LevelToString(LoggerLevel level)
        {
            switch (level)
            {
                case LoggerLevel.Verbose:
                    return "Verbose";
                case LoggerLevel.Debug:
                    return "Debug";
                case LoggerLevel.Information:
                    return "Info";
                case LoggerLevel.Warning:
                    return "Warn";
                case LoggerLevel.Error:
                    return "Error";
                case LoggerLevel.Fatal:
                    return "Fatal";
                default:
                    return "Info";
            }
        }
    }
}
