using System;
using System.Runtime.Remoting;
using System.Threading;
using InterprocessUtils;

namespace TestChild
{
    /// <summary>The service the tiny child advertises to its host.</summary>
    public interface IEcho
    {
        string Echo(string text);
        int ProcessId { get; }
    }

    public class EchoService : MarshalByRefCustom, IEcho
    {
        public string Echo(string text) { return "echo:" + text; }
        public int ProcessId { get { return System.Diagnostics.Process.GetCurrentProcess().Id; } }
    }

    /// <summary>A child process for the InterprocessUtils tests: joins its host and serves "Echo".</summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            if (args.Length == 2 && args[0] == "host")
            {
                // Hosts a child of its own, so that a test can kill this host and watch the child end.
                var host = new HostInterprocessHandle("TestGrandchild", typeof(Program).Assembly.Location);
                host.RegisterRemoteCommChannel(int.Parse(args[1]));
                host.StartRemotableProcess();
                Console.WriteLine("child " + ((IEcho)host.GetRemoteObject(typeof(IEcho), "Echo")).ProcessId);
                Thread.Sleep(Timeout.Infinite);
            }
            var allowStandalone = Environment.GetEnvironmentVariable("TESTCHILD_ALLOW_STANDALONE") == "1";
            var handle = new ClientInterprocessHandle("TestChild", allowStandalone);
            if (handle.IsStandaloneExecution)
            {
                Console.WriteLine("standalone");
                return;
            }
            RemotingConfiguration.RegisterWellKnownServiceType(typeof(EchoService), "Echo", WellKnownObjectMode.Singleton);
            handle.NotifyAllAdvertisingIsDone();
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
