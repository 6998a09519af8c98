/*
 * Appends timestamped log lines to a file in the app's local folder. The constructor starts
 * creating or replacing the file without waiting for it. A one-slot semaphore makes that creation
 * and each later append run one at a time. Because creation takes the slot first, appends wait
 * behind it. Each written line carries two elapsed times: one since the file was created and one
 * since the previous append. Errors while creating or appending are swallowed.
 */
using QuareNex.Interfaces;
using System;
using System.Threading;
using System.Threading.Tasks;
using Windows.Storage;

namespace QuareNex.Generic {
    public class SimpleFileLogWriter : ILogWriter
    {
        StorageFolder storageFolder;
        StorageFile logFile;
        SemaphoreSlim semaphore;
        string logFilename;
        DateTime startTime;
		DateTime lastTime;

        public SimpleFileLogWriter(string filename = "QuareNexLogfile.txt")
        {
            logFilename = filename;
			// A count of 1 makes the semaphore act as an async lock over logFile, startTime and
			// lastTime.
			semaphore = new SemaphoreSlim(1);
			storageFolder = ApplicationData.Current.LocalFolder;
			CreateFileAsync();
        }

		async void CreateFileAsync()
		{
			await semaphore.WaitAsync();
			await Task.Run(async () =>
			{
				try
				{
					// ReplaceExisting truncates any log left from an earlier run.
					logFile = await storageFolder.CreateFileAsync(logFilename, CreationCollisionOption.ReplaceExisting);
				}
				catch
				{
				}
				finally
				{
					// These run in finally, so the timers start even if creation failed; appends
					// then fail silently against a null file.
					startTime = DateTime.Now;
					lastTime = startTime;
					semaphore.Release();
				}
			});
		}

		public void WriteMessage(string message, LoggerLevel level)
		{
			var now = DateTime.Now;
			var t = now - startTime;

			// An example is "[0:00:00:01.5000000] Info: hello" for a message logged 1.5 s after
			// start. The "G" format is d:hh:mm:ss.fffffff.
			string line = String.Format("[{0}] {1}: {2}", t.ToString("G"), LevelToString(level), message);
			WriteToFileAsync(line, now);
		}

		async void WriteToFileAsync(string line, DateTime now)
		{
			await semaphore.WaitAsync();
			// This is computed under the lock, so the gap is measured from the previous line that
			// held the lock.
			var t2 = now - lastTime;

			// The gap goes in front, for example "[0:00:00:00.2500000] [0:00:00:01.5000000] Info:
			// hello".
			string str = String.Format("[{0}] {1}", t2.ToString("G"), line) + Environment.NewLine;
			lastTime = now;

			await Task.Run(async () =>
			{
				try
				{
					await FileIO.AppendTextAsync(logFile, str);
				}
				catch
				{        // Error writing to file
				}
				finally
				{
					semaphore.Release();
				}
			});
		}

		/// <summary>
		/// Any value not listed falls through to "Info".
		/// </summary>
		string LevelToString(LoggerLevel level)
		{
			switch (level)
			{
				case LoggerLevel.LoggerLevelVerbose:
					return "Verbose";
				case LoggerLevel.LoggerLevelDebug:
					return "Debug";
				case LoggerLevel.LoggerLevelInfo:
					return "Info";
				case LoggerLevel.LoggerLevelWarn:
					return "Warn";
				case LoggerLevel.LoggerLevelError:
					return "Error";
				case LoggerLevel.LoggerLevelFatal:
					return "Fatal";
			}
			return "Info";
		}
	}
}
