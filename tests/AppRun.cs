using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Runs the app's start (UI/Start) as a user would, with a fresh home folder, and acts on it
    /// through the start's standard input ("click ...", "state").
    /// </summary>
    public sealed class AppRun : IDisposable
    {
        static readonly string StartExe = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(new Uri(typeof(AppRun).Assembly.CodeBase).LocalPath), "../../../UI/Start/bin/Debug/Start.exe"));

        public readonly string Home;
        readonly bool ownHome;
        public readonly Process Process;
        readonly BlockingCollection<string> lines = new BlockingCollection<string>();
        public readonly List<string> Output = new List<string>();
        public readonly List<Process> Children = new List<Process>();
        /// <summary>Settings the app starts with (environment variables), set by the preparation.</summary>
        public readonly Dictionary<string, string> Environment = new Dictionary<string, string>();

        public string ProjectsDir => Path.Combine(Home, "WeDo", "Projects");

        public AppRun(Action<AppRun> prepare = null, string home = null)
        {
            ownHome = home == null;
            Home = home ?? Path.Combine(Path.GetTempPath(), "apphome-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(Home, "Pictures"));
            prepare?.Invoke(this);
            var info = new ProcessStartInfo("mono", "\"" + StartExe + "\"") { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true };
            info.EnvironmentVariables["HOME"] = Home;
            info.EnvironmentVariables.Remove("XDG_DATA_HOME");
            info.EnvironmentVariables.Remove("XDG_CONFIG_HOME");
            foreach (var setting in Environment) info.EnvironmentVariables[setting.Key] = setting.Value;
            Process = Process.Start(info);
            Process.OutputDataReceived += (s, e) => { if (e.Data != null) lines.Add(e.Data); else lines.CompleteAdding(); };
            Process.BeginOutputReadLine();
        }

        /// <summary>Waits for an output line containing one of <paramref name="texts"/> and returns it.</summary>
        public string WaitFor(params string[] texts)
        {
            var end = DateTime.Now.AddSeconds(30);
            while (lines.TryTake(out string line, (int)Math.Max(0, (end - DateTime.Now).TotalMilliseconds)))
            {
                Output.Add(line);
                if (texts.Any(line.Contains)) return line;
            }
            throw new TimeoutException("No line with '" + texts[0] + "' in:\n" + string.Join("\n", Output.Skip(Math.Max(0, Output.Count - 40))));
        }

        /// <summary>Clicks the object once it is shown.</summary>
        public void Click(string name)
        {
            for (int i = 0; i < 40; i++)
            {
                Send("click " + name);
                if (WaitFor("[Start] clicked: ", "[Start] failed: click").Contains("clicked")) return;
                System.Threading.Thread.Sleep(250);
            }
            throw new TimeoutException(name + " never shown");
        }

        public void Send(string command) { Process.StandardInput.WriteLine(command); Process.StandardInput.Flush(); }

        /// <summary>Clicks the object and waits until the desktop's opener (stubs/desktop, a process of its
        /// own, whose line may come before the click's) was asked to open <paramref name="what"/>.</summary>
        public void ClickToOpen(string name, string what)
        {
            int from = Output.Count;
            Click(name);
            if (!Output.Skip(from).Any(l => l.Contains("[xdg-open] " + what))) WaitFor("[xdg-open] " + what);
        }

        /// <summary>Sends a command and waits for the line it ends with (e.g. "[Start] dragged: ").</summary>
        public string Do(string command, string done)
        {
            Send(command);
            return WaitFor(done, "[Start] failed: ");
        }

        /// <summary>What the screen shows under an object (the whole scene without one): the listing's lines.</summary>
        public List<string> Screen(string address = "")
        {
            Send(("screen " + address).Trim());
            var listing = new List<string>();
            for (string line = WaitFor("[Start] screen", "[Start] strip", "[Start] failed: "); !line.StartsWith("[Start] screen end"); line = WaitFor("[Start] "))
            {
                if (line.Contains("[Start] failed: ")) throw new InvalidOperationException(line);
                if (line.StartsWith("[Start] ")) listing.Add(line);
            }
            return listing;
        }

        /// <summary>Asks for the state until it contains <paramref name="text"/>.</summary>
        public string WaitForState(string text)
        {
            for (int i = 0; i < 40; i++)
            {
                Send("state");
                string state = WaitFor("[Start] state");
                if (state.Contains(text)) return state;
                System.Threading.Thread.Sleep(250);
            }
            throw new TimeoutException("State never had " + text + " in:\n" + string.Join("\n", Output.Skip(Math.Max(0, Output.Count - 40))));
        }

        /// <summary>Accepts the licence and closes the tour, then waits for the lobby with its projects.</summary>
        public string ReachLobby()
        {
            WaitFor("Setting Screen to ScreenEULA");
            Click("StartupButton(Clone)");
            WaitFor("Setting Screen to ScreenOnboarding");
            Click("OnboardingClose");
            return WaitForState("mode=Lobby startup=done lobby=loaded");
        }

        /// <summary>The app's child processes: the ones whose parent it is, started from LocalServices.</summary>
        public List<Process> FindChildren()
        {
            var found = new List<Process>();
            foreach (string dir in Directory.GetDirectories("/proc").Where(d => Path.GetFileName(d).All(char.IsDigit)))
            {
                try
                {
                    string stat = File.ReadAllText(Path.Combine(dir, "stat"));
                    int ppid = int.Parse(stat.Substring(stat.LastIndexOf(')') + 2).Split(' ')[1]);
                    if (ppid == Process.Id && File.ReadAllText(Path.Combine(dir, "cmdline")).Contains("/LocalServices/"))
                        found.Add(System.Diagnostics.Process.GetProcessById(int.Parse(Path.GetFileName(dir))));
                }
                catch (Exception) { }
            }
            Children.AddRange(found);
            return found;
        }

        public void Dispose()
        {
            try { if (!Process.HasExited) { FindChildren(); Process.Kill(); } } catch (Exception) { }
            Process.WaitForExit(10000);
            foreach (var child in Children)
            {
                try { if (!child.HasExited) child.Kill(); } catch (Exception) { }
            }
            if (ownHome) try { Directory.Delete(Home, true); } catch (Exception) { }
        }
    }
}
