/*
 * Starts and owns an SDK host process for the tests, and records the events the host sends back.
 * SdkHost copies the host's build output into a fresh temp folder, optionally writing an .ini
 * beside the exe. It then either launches the exe as a remoting child, wiring EventSink as its
 * event target, or runs it standalone and captures stdout. EventSink queues each callback under a
 * lock with the calling method's name. Next blocks until a matching event arrives or 20 s pass.
 * SdkHostTests covers start-up, standalone mode, .ini parsing and runtime log-level changes.
 */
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
        /// <summary>
        /// The build output is found three folders above the test assembly. CodeBase is a URI, so
        /// it is turned into a file path through Uri.LocalPath before the path is combined.
        /// </summary>
        static readonly string BuildDir = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(new Uri(typeof(SdkHost).Assembly.CodeBase).LocalPath), "../../../SDKHost/bin/Debug"));

        /// <summary>
        /// Each instance gets its own temp folder; the "N" format gives 32 hex digits without
        /// hyphens.
        /// </summary>
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "sdkhost-" + Guid.NewGuid().ToString("N"));
        public string Exe => Path.Combine(Dir, ExeName);
        public HostInterprocessHandle Handle;
        public Process Child;
        public IQuareNex Sdk;
        public readonly EventSink Events = new EventSink();

        public SdkHost(params string[] iniLines)
        {
            Directory.CreateDirectory(Dir);
            // Only top-level files are copied, because GetFiles does not descend into subfolders.
            foreach (var file in Directory.GetFiles(BuildDir)) File.Copy(file, Path.Combine(Dir, Path.GetFileName(file)));
            // ChangeExtension replaces only the text after the last dot, so the .ini keeps the
            // exe's full base name. With no lines, no .ini is written at all.
            if (iniLines.Length > 0) File.WriteAllLines(Path.Combine(Dir, Path.ChangeExtension(ExeName, ".ini")), iniLines);
        }

        /// <summary>
        /// The order matters. The port must be free before the channel is registered and the child
        /// started. Init must hand the sink to the root object before any SDK call. The three
        /// delegates are set before the host is returned, so events raised by the first Scan are
        /// already delivered.
        /// </summary>
        public static SdkHost StartChild(params string[] iniLines)
        {
            var host = new SdkHost(iniLines);
            WaitUntilPortIsFree(36871);
            host.Handle = new HostInterprocessHandle("LEGOSDK", host.Exe);
            host.Handle.RegisterRemoteCommChannel(36871);
            host.Handle.StartRemotableProcess();
            host.Child = host.Handle.ClientProcess;
            var root = (ILegoSdkRemotable)host.Handle.GetRemoteObject(typeof(ILegoSdkRemotable), "RemotableLegoSdk");
            Assert.True(root.Init(host.Events));
            // The same remote object name is fetched a second time through the IQuareNex
            // interface; Sdk and root reach one object.
            host.Sdk = (IQuareNex)host.Handle.GetRemoteObject(typeof(IQuareNex), "RemotableLegoSdk");
            host.Sdk.DeviceManagerWrapper.UnityDeviceManagerDelegate = host.Events;
            host.Sdk.DeviceWrapper.UnityDeviceDelegate = host.Events;
            host.Sdk.ServiceWrapper.UnityServiceDelegate = host.Events;
            return host;
        }

        /// <summary>
        /// The host would wait for ever for a child that cannot bind its port.
        /// </summary>
        static void WaitUntilPortIsFree(int port)
        {
            // Probes by binding a loopback listener and closing it at once. A SocketException
            // means the port is still held, so the probe retries every 200 ms and rethrows after
            // 60 s.
            var watch = Stopwatch.StartNew();
            while (true)
            {
                var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, port);
                try
                {
                    listener.Start();
                    listener.Stop();
                    return;
                }
                catch (System.Net.Sockets.SocketException)
                {
                    if (watch.ElapsedMilliseconds > 60000) throw;
                    Thread.Sleep(200);
                }
            }
        }

        /// <summary>
        /// Runs the exe standalone in its folder and returns what it printed.
        /// </summary>
        public string RunStandalone()
        {
            // Stdout is redirected so it can be returned; the working directory is the copy
            // folder, where the exe finds its .ini.
            var info = new ProcessStartInfo(Exe) { UseShellExecute = false, RedirectStandardOutput = true, WorkingDirectory = Dir };
            using (var process = Process.Start(info))
            {
                // Reading starts before the wait, so a full output pipe cannot stall the child.
                // Result waits for the stream to end after the exit or the kill after 30 s.
                var output = process.StandardOutput.ReadToEndAsync();
                if (!process.WaitForExit(30000)) process.Kill();
                Assert.True(process.HasExited);
                return output.Result;
            }
        }

        /// <summary>
        /// The simulated hub inside the host process (stubs/Windows).
        /// </summary>
        public SimulatedHub.Hub Hub => (SimulatedHub.Hub)Handle.GetRemoteObject(typeof(SimulatedHub.Hub), "SimulatedHub");

        /// <summary>
        /// Asks the child to shut down, then kills it if it is still running, swallowing errors. It
        /// waits up to 10 s for the exit before deleting the copy folder, and ignores deletion
        /// failures.
        /// </summary>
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
    public class EventSink : MarshalByRefObject, IEventSinkInvoker, ZenvaRio.ILEGODeviceManagerNativeDelegate, ZenvaRio.ILEGODeviceNativeDelegate, ZenvaRio.ILEGOServiceNativeDelegate
    {
        /// <summary>
        /// Events in arrival order as (delegate method name, JSON) pairs. Every read and write
        /// holds this list's lock, which also serves as the monitor that Next waits on.
        /// </summary>
        readonly List<KeyValuePair<string, string>> received = new List<KeyValuePair<string, string>>();

        /// <summary>
        /// Returning null gives the remoting lease no expiry, so the host can call back into the
        /// sink for the whole test.
        /// </summary>
        public override object InitializeLifetimeService() => null;

        public void Invoke(Action<string> method, string data) => method(data);

        /// <summary>
        /// CallerMemberName fills in the name of the delegate method that was called. That is why
        /// Next and Count look events up by those method names.
        /// </summary>
        void Record(string json, [System.Runtime.CompilerServices.CallerMemberName] string name = "")
        {
            lock (received)
            {
                received.Add(new KeyValuePair<string, string>(name, json));
                // PulseAll wakes every Next blocked in Monitor.Wait, so each can rescan for its
                // own match.
                Monitor.PulseAll(received);
            }
        }

        /// <summary>
        /// Takes the first event of that name (with each text in its JSON) that came or comes
        /// within the time; events of other names stay.
        /// </summary>
        public string Next(string name, params string[] containing)
        {
            var watch = Stopwatch.StartNew();
            lock (received)
            {
                while (true)
                {
                    // With no containing texts, All is true, so the first event of that name is
                    // taken. Otherwise every text must appear in its JSON.
                    var index = received.FindIndex(e => e.Key == name && containing.All(c => e.Value.Contains(c)));
                    if (index >= 0)
                    {
                        var json = received[index].Value;
                        received.RemoveAt(index);
                        return json;
                    }
                    // The 20 s limit counts from the call, not from each wait. After waking at 15
                    // s, only 5 s remain.
                    var left = 20000 - (int)watch.ElapsedMilliseconds;
                    // The timeout message lists every event still queued, to show what arrived
                    // instead.
                    if (left <= 0) throw new TimeoutException("No " + name + " with " + string.Join(", ", containing) + " among: " + string.Join("\n", received.Select(e => e.Key + " " + e.Value)));
                    // Wait releases the lock while blocked, which lets Record add events, and
                    // takes it back before the loop rescans.
                    Monitor.Wait(received, left);
                }
            }
        }

        /// <summary>
        /// Counts matching events without removing them, so a later Next can still take them.
        /// </summary>
        public int Count(string name)
        {
            lock (received) return received.Count(e => e.Key == name);
        }

        public void LEDeviceManagerDeviceDidAppear(string jsonData) => Record(jsonData);
        public void LEDeviceManagerDeviceDidDisappear(string jsonData) => Record(jsonData);
        public void LEDeviceManagerDidChangeDeviceConnectingState(string jsonData) => Record(jsonData);
        public void LEDeviceManagerDidDisconnectFromDevice(string jsonData) => Record(jsonData);
        public void LEDeviceManagerDidFailToConnectToDevice(string jsonData) => Record(jsonData);
        public void LEDeviceManagerDidFinishInterrogatingDevice(string jsonData) => Record(jsonData);
        public void LEDeviceManagerDidStartInterrogatingDevice(string jsonData) => Record(jsonData);
        public void LEDeviceManagerWillStartConnectingToDevice(string jsonData) => Record(jsonData);
        public void LEDeviceDidAddService(string jsonData) => Record(jsonData);
        public void LEDeviceDidChangeButtonState(string jsonData) => Record(jsonData);
        public void LEDeviceDidChangeName(string jsonData) => Record(jsonData);
        public void LEDeviceDidFailToAddServiceWithError(string jsonData) => Record(jsonData);
        public void LEDeviceDidRemoveService(string jsonData) => Record(jsonData);
        public void LEDeviceDidUpdateBatteryLevel(string jsonData) => Record(jsonData);
        public void LEDeviceDidUpdateDeviceInfo(string jsonData) => Record(jsonData);
        public void LEDeviceDidUpdateLowVoltageState(string jsonData) => Record(jsonData);
        public void LECurrentSensorDidUpdateMilliAmp(string jsonData) => Record(jsonData);
        public void LEMotionSensorDidUpdateCount(string jsonData) => Record(jsonData);
        public void LEMotionSensorDidUpdateDistance(string jsonData) => Record(jsonData);
        public void LERGBLightDidUpdateColor(string jsonData) => Record(jsonData);
        public void LERGBLightDidUpdateColorIndex(string jsonData) => Record(jsonData);
        public void LEServiceDidUpdateInputFormat(string jsonData) => Record(jsonData);
        public void LEServiceDidUpdateValueData(string jsonData) => Record(jsonData);
        public void LEServiceUpdateServiceData(string jsonData) => Record(jsonData);
        public void LETiltSensorDidUpdateAngle(string jsonData) => Record(jsonData);
        public void LETiltSensorDidUpdateCrash(string jsonData) => Record(jsonData);
        public void LETiltSensorDidUpdateDirection(string jsonData) => Record(jsonData);
        public void LEVoltageSensorDidUpdateMilliVolts(string jsonData) => Record(jsonData);
    }

    [Collection("SdkHost")]
    public class SdkHostTests
    {
        /// <summary>
        /// Polls every 50 ms. It returns false once more than ms milliseconds pass with the
        /// condition still false, and true as soon as the condition holds.
        /// </summary>
        internal static bool WaitFor(Func<bool> condition, int ms = 20000)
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
            // A missing file reads as empty text. FileShare.ReadWrite lets the file be read while
            // the host still has it open for writing.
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
                // A fresh host that has not scanned yet lists no devices.
                Assert.Equal("[]", host.Sdk.DeviceManagerWrapper.AllDevices());
            }
        }

        [Fact]
        public void StandaloneModePrintsTheStatusAndEnds()
        {
            using (var host = new SdkHost("standaloneTestMode"))
            {
                // The pattern matches the host's output exactly as printed.
                Assert.Matches(@"\[TestMode\]: SKD status = (Ok|Ready)", host.RunStandalone());
            }
        }

        [Fact]
        public void IniSettingsTakeEffect()
        {
            // The lines test a comment line, bare flags and a key = value setting in one .ini.
            using (var host = new SdkHost("# a comment", "standaloneTestMode", "logToFile", "logLevel = info", "disableBTRadioDongleCheck", "showWindow"))
            {
                Assert.Contains("Info", host.RunStandalone());
                var log = ReadShared(Path.Combine(host.Dir, SdkHost.LogName));
                Assert.Contains("Info: RemotableLegoSdkRoot: QuareNex.Wrapper.IQuareNex.Status called", log);
                Assert.Contains("dongle check is disabled", log);
                // With logLevel info, nothing is written at verbose level.
                Assert.DoesNotContain("Verbose:", log);
            }
        }

        [Fact]
        public void LoggerWrapperSetsTheHostsLogLevel()
        {
            // The host writes its log file into its working directory, which it shares with us.
            var logFile = Path.Combine(Environment.CurrentDirectory, SdkHost.LogName);
            // Deleting first means only lines from this run are counted; File.Delete does nothing
            // if the file is missing.
            File.Delete(logFile);
            try
            {
                using (var host = SdkHost.StartChild("logToFile", "logLevel = error"))
                {
                    // At error level, this Status call is not logged. Only the call made after
                    // switching to level 2 is logged.
                    Assert.Equal(SDKStatus.Ok, host.Sdk.Status);
                    host.Sdk.LoggerWrapper.SetLogLevel(2 /* the app's LEGOLogLevel.Info */);
                    Assert.Equal(SDKStatus.Ok, host.Sdk.Status);
                    Assert.True(WaitFor(() => ReadShared(logFile).Contains("Status called")));
                    host.Sdk.LoggerWrapper.SetLogLevel(4 /* LEGOLogLevel.Error */);
                    Assert.Equal(SDKStatus.Ok, host.Sdk.Status);
                    // The pause gives any late write from the third Status call time to reach the
                    // file. The count must still be exactly one, from the second call alone.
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
