using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using InterprocessUtils;
using QuareNex.Wrapper;
using RemotableLegoSdk;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Runs the SDK host exe as the app does: from a copy of its build folder (with the .ini a test
    /// gives it), as a child joined over port 36871, or on its own.
    /// </summary>
    public sealed class SdkHost : IDisposable
    {
        public const string ExeName = "WeDo 2.0_LEGO Wireless SDK 2.x.exe";
        public const string LogName = "WeDo 2.0_LEGO Wireless SDK 2.x.log";
        static readonly string BuildDir = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(new Uri(typeof(SdkHost).Assembly.CodeBase).LocalPath), "../../../001_QuareNex/bin/Debug"));

        public readonly string Dir = Path.Combine(Path.GetTempPath(), "sdkhost-" + Guid.NewGuid().ToString("N"));
        public string Exe => Path.Combine(Dir, ExeName);
        public HostInterprocessHandle Handle;
        public Process Child;
        public IQuareNex Sdk;
        public readonly EventSink Events = new EventSink();

        public SdkHost(params string[] iniLines)
        {
            Directory.CreateDirectory(Dir);
            foreach (var file in Directory.GetFiles(BuildDir)) File.Copy(file, Path.Combine(Dir, Path.GetFileName(file)));
            if (iniLines.Length > 0) File.WriteAllLines(Path.Combine(Dir, Path.ChangeExtension(ExeName, ".ini")), iniLines);
        }

        public static SdkHost StartChild(params string[] iniLines)
        {
            var host = new SdkHost(iniLines);
            host.Handle = new HostInterprocessHandle("LEGOSDK", host.Exe);
            host.Handle.RegisterRemoteCommChannel(36871);
            host.Handle.StartRemotableProcess();
            host.Child = host.Handle.ClientProcess;
            var root = (ILegoSdkRemotable)host.Handle.GetRemoteObject(typeof(ILegoSdkRemotable), "RemotableLegoSdk");
            Assert.True(root.Init(host.Events));
            host.Sdk = (IQuareNex)host.Handle.GetRemoteObject(typeof(IQuareNex), "RemotableLegoSdk");
            return host;
        }

        /// <summary>
        /// Runs the exe standalone in its folder and returns what it printed.
        /// </summary>
        public string RunStandalone()
        {
            var info = new ProcessStartInfo(Exe) { UseShellExecute = false, RedirectStandardOutput = true, WorkingDirectory = Dir };
            using (var process = Process.Start(info))
            {
                var output = process.StandardOutput.ReadToEndAsync();
                if (!process.WaitForExit(30000)) process.Kill();
                Assert.True(process.HasExited);
                return output.Result;
            }
        }

        public void Dispose()
        {
            if (Handle != null) Handle.ShutDownRemotableProcess();
            try { if (Child != null && !Child.HasExited) Child.Kill(); } catch (Exception) { }
            if (Child != null) Child.WaitForExit(10000);
            try { Directory.Delete(Dir, true); } catch (Exception) { }
        }
    }

    /// <summary>
    /// The app's side of the SDK's events: the invoker runs each call at once and the three
    /// delegates record (event, JSON).
    /// </summary>
    public class EventSink : MarshalByRefObject, IEventSinkInvoker
    {
        public readonly BlockingCollection<KeyValuePair<string, string>> Received = new BlockingCollection<KeyValuePair<string, string>>();

        public override object InitializeLifetimeService() => null;

        public void Invoke(Action<string> method, string data) => method(data);

        public void Record(string name, string json) => Received.Add(new KeyValuePair<string, string>(name, json));

        /// <summary>
        /// The JSON of the next event of that name (with that text in it), skipping others.
        /// </summary>
        public string Next(string name, string containing = "", int ms = 20000)
        {
            var watch = Stopwatch.StartNew();
            KeyValuePair<string, string> received;
            while (Received.TryTake(out received, Math.Max(0, ms - (int)watch.ElapsedMilliseconds)))
            {
                if (received.Key == name && received.Value.Contains(containing)) return received.Value;
            }
            throw new TimeoutException("No " + name + " event containing " + containing);
        }
    }

    [Collection("SdkHost")]
    public class SdkHostTests
    {
        static bool WaitFor(Func<bool> condition, int ms = 20000)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.ElapsedMilliseconds > ms) return false;
                Thread.Sleep(50);
            }
            return true;
        }

        static string ReadShared(string path)
        {
            if (!File.Exists(path)) return "";
            using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var reader = new StreamReader(stream)) return reader.ReadToEnd();
        }

        [Fact]
        public void StartedAsTheAppsChildItServesTheSdkWithStatusOk()
        {
            using (var host = SdkHost.StartChild())
            {
                Assert.Equal(SDKStatus.Ok, host.Sdk.Status);
                Assert.NotNull(host.Sdk.DeviceManagerWrapper);
                Assert.Equal("[]", host.Sdk.DeviceManagerWrapper.AllDevices());
            }
        }

        [Fact]
        public void StandaloneModePrintsTheStatusAndEnds()
        {
            using (var host = new SdkHost("standaloneTestMode"))
            {
                Assert.Matches(@"\[TestMode\]: SKD status = (Ok|Ready)", host.RunStandalone());
            }
        }

        [Fact]
        public void IniSettingsTakeEffect()
        {
            using (var host = new SdkHost("# a comment", "standaloneTestMode", "logToFile", "logLevel = info", "disableBTRadioDongleCheck", "showWindow"))
            {
                Assert.Contains("Info", host.RunStandalone());
                var log = ReadShared(Path.Combine(host.Dir, SdkHost.LogName));
                Assert.Contains("Info: RemotableLegoSdkRoot: QuareNex.Wrapper.IQuareNex.Status called", log);
                Assert.Contains("dongle check is disabled", log);
                Assert.DoesNotContain("LegacyBluetoothRadio", log);
                Assert.DoesNotContain("Verbose:", log);
            }
        }

        [Fact]
        public void LoggerWrapperSetsTheHostsLogLevel()
        {
            // The host writes its log file into its working directory, which it shares with us.
            var logFile = Path.Combine(Environment.CurrentDirectory, SdkHost.LogName);
            File.Delete(logFile);
            try
            {
                using (var host = SdkHost.StartChild("logToFile", "logLevel = error"))
                {
                    Assert.Equal(SDKStatus.Ok, host.Sdk.Status);
                    host.Sdk.LoggerWrapper.SetLogLevel(2 /* the app's LEGOLogLevel.Info */);
                    Assert.Equal(SDKStatus.Ok, host.Sdk.Status);
                    Assert.True(WaitFor(() => ReadShared(logFile).Contains("Status called")));
                    host.Sdk.LoggerWrapper.SetLogLevel(4 /* LEGOLogLevel.Error */);
                    Assert.Equal(SDKStatus.Ok, host.Sdk.Status);
                    Thread.Sleep(500);
                    Assert.Equal(1, ReadShared(logFile).Split('\n').Count(l => l.Contains("Status called")));
                }
            }
            finally
            {
                File.Delete(logFile);
            }
        }
    }
}
