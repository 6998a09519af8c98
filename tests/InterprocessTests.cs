/*
 * Tests HostInterprocessHandle with TestChild.exe from the test assembly's folder. A host starts
 * the child on a port and reaches its IEcho service, then restarts a killed child and reports
 * every exit. A child also ends when its host dies, and without arguments it runs standalone only
 * when its environment allows it. Each host test registers its own port, so no two tests ask for
 * the same one.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using InterprocessUtils;
using TestChild;
using Xunit;

namespace Tests
{
    public class InterprocessTests
    {
        /// <summary>
        /// TestChild.exe is looked for beside the test assembly.
        /// </summary>
        static readonly string ChildExe = Path.Combine(Path.GetDirectoryName(typeof(InterprocessTests).Assembly.Location), "TestChild.exe");

        /// <summary>
        /// Polls every 20 ms and gives false once ms have passed, 20 seconds by default.
        /// </summary>
        static bool WaitFor(Func<bool> condition, int ms = 20000)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.ElapsedMilliseconds > ms) return false;
                Thread.Sleep(20);
            }
            return true;
        }

        static HostInterprocessHandle StartChild(int port)
        {
            var host = new HostInterprocessHandle("TestChild", ChildExe);
            host.RegisterRemoteCommChannel(port);
            host.StartRemotableProcess();
            return host;
        }

        static Process RunChild(string args, bool allowStandalone)
        {
            // Standard output is redirected so the test can read the child's lines.
            var info = new ProcessStartInfo(ChildExe, args) { UseShellExecute = false, RedirectStandardOutput = true };
            info.EnvironmentVariables["TESTCHILD_ALLOW_STANDALONE"] = allowStandalone ? "1" : "0";
            return Process.Start(info);
        }

        [Fact]
        public void HostStartsChildAndReachesItsService()
        {
            var host = StartChild(36901);
            try
            {
                var echo = (IEcho)host.GetRemoteObject(typeof(IEcho), "Echo");
                Assert.Equal("echo:hi", echo.Echo("hi"));
                // The process id the service reports equals the started child's, so the call was
                // served by that child.
                Assert.Equal(host.ClientProcess.Id, echo.ProcessId);
                Assert.True(host.IsClientRunning);
            }
            finally
            {
                host.ShutDownRemotableProcess();
            }

            // A child that ends before it is ready, and isn't restarted, leaves the host waiting no longer.
            var gone = new HostInterprocessHandle("Gone", "/bin/true");
            gone.RegisterRemoteCommChannel(36904);
            Assert.True(Task.Run(() => gone.StartRemotableProcess()).Wait(20000));
            Assert.False(gone.IsClientRunning);
        }

        [Fact]
        public void KilledChildIsRestartedAndEveryExitIsReported()
        {
            var host = StartChild(36902);
            int closed = 0, restarted = 0;
            host.OnChildProcessClosed += () => Interlocked.Increment(ref closed);
            host.OnChildProcessRestarted += () => Interlocked.Increment(ref restarted);
            // Restarts are turned on only after both handlers are attached, so the first kill is
            // counted.
            host.RestartChildIfCrashes = true;
            try
            {
                var first = host.ClientProcess;
                first.Kill();
                // One kill gives one close and one restart, and the service then answers from a
                // new process.
                Assert.True(WaitFor(() => restarted == 1));
                Assert.Equal(1, closed);
                Assert.NotEqual(first.Id, ((IEcho)host.GetRemoteObject(typeof(IEcho), "Echo")).ProcessId);

                var second = host.ClientProcess;
                // A deliberate shutdown is reported as a second close but brings no restart.
                host.ShutDownRemotableProcess();
                Assert.True(second.WaitForExit(10000));
                Assert.True(WaitFor(() => closed == 2));
                Assert.Equal(1, restarted);
            }
            finally
            {
                host.ShutDownRemotableProcess();
            }
        }

        [Fact]
        public void ChildEndsWhenItsHostDies()
        {
            var host = RunChild("host 36903", false);
            Process child = null;
            try
            {
                string line;
                // Reads the host's output up to the "child <pid>" line; null means the output
                // ended first.
                while ((line = host.StandardOutput.ReadLine()) != null && !line.StartsWith("child ")) { }
                Assert.NotNull(line);
                // Substring(6) skips "child " and leaves the process id.
                child = Process.GetProcessById(int.Parse(line.Substring(6)));
                host.Kill();
                Assert.True(WaitFor(() => child.HasExited));
            }
            finally
            {
                if (!host.HasExited) host.Kill();
                // The child may exit between the check and Kill, so any exception from it is
                // ignored.
                try { if (child != null && !child.HasExited) child.Kill(); } catch (Exception) { }
            }
        }

        [Fact]
        public void ChildWithoutArgumentsRunsStandaloneOnlyWhereAllowed()
        {
            var allowed = RunChild("", true);
            // The output is read to its end before waiting for exit, so a full pipe can't keep the
            // child from exiting.
            Assert.Equal("standalone", allowed.StandardOutput.ReadToEnd().Trim());
            Assert.True(allowed.WaitForExit(20000));
            Assert.Equal(0, allowed.ExitCode);

            var refused = RunChild("", false);
            var output = refused.StandardOutput.ReadToEnd();
            Assert.True(refused.WaitForExit(20000));
            // Refused, the child prints nothing and exits with a non-zero code.
            Assert.Equal("", output.Trim());
            Assert.NotEqual(0, refused.ExitCode);
        }
    }
}
