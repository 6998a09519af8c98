/*
 * Runs the app's start against a local configuration service process to check the startup screens,
 * the licence, the kill switch, the version checks and the caching of served URLs. Configure
 * writes the service's answer file into a per-test home folder and launches the service once, on a
 * free loopback port. Start then builds an AppRun on that same home, with or without the service
 * URL, so later starts in one test see what earlier starts stored. ShownOnScreen polls the startup
 * screen listing, and Dispose stops the service and removes the home.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The startup screens and the remote configuration, each through the app's start, with the
    /// configuration service stand-in (stubs/ConfigService) on a free port where a start uses it.
    /// Starts that share a home folder follow one another, as a user's starts do.
    /// </summary>
    [Collection("SdkHost")]
    public class StartupTests : IDisposable
    {
        /// <summary>
        /// Resolved from the test assembly's own location, so the service executable is found three
        /// folders up whatever the working directory is.
        /// </summary>
        static readonly string ServiceExe = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(new Uri(typeof(StartupTests).Assembly.CodeBase).LocalPath), "../../../stubs/ConfigService/bin/Debug/ConfigService.exe"));

        /// <summary>
        /// xUnit makes a new instance for each test, so every test gets its own empty home, shared
        /// only by that test's starts.
        /// </summary>
        readonly string home = Path.Combine(Path.GetTempPath(), "apphome-" + Guid.NewGuid().ToString("N"));
        readonly string configFile;
        Process service;
        string serviceUrl;

        public StartupTests()
        {
            configFile = Path.Combine(home, "config.json");
            Directory.CreateDirectory(home);
        }

        /// <summary>Writes the service's file: the shipped one with <paramref name="fields"/> (name, value) changed.</summary>
        void Configure(params string[] fields)
        {
            string text = File.ReadAllText(Path.Combine(Path.GetDirectoryName(ServiceExe), "config.json"));
            // Each (name, value) pair replaces everything after "name": up to the line end with
            // the value in quotes, keeping a trailing comma if the line had one. For example,
            // ("warning", "Notice") turns "warning": "x", into "warning": "Notice",. Values are
            // always written as JSON strings, even "1" or "9.0", and every call starts again from
            // the shipped file, so changes from an earlier call do not carry over.
            for (int i = 0; i < fields.Length; i += 2)
            {
                int at = text.IndexOf("\"" + fields[i] + "\": ");
                int end = text.IndexOf('\n', at);
                text = text.Substring(0, at) + "\"" + fields[i] + "\": \"" + fields[i + 1] + "\"" + (text[end - 1] == ',' ? "," : "") + text.Substring(end);
            }
            File.WriteAllText(configFile, text);
            // The service is started only once per test; later calls just rewrite the file whose
            // path it was given.
            if (service == null)
            {
                // Binding to port 0 lets the system pick a free port, which is released again so
                // the service can bind it.
                var listener = new TcpListener(IPAddress.Loopback, 0);
                listener.Start();
                int port = ((IPEndPoint)listener.LocalEndpoint).Port;
                listener.Stop();
                service = Process.Start(new ProcessStartInfo("mono", "\"" + ServiceExe + "\" " + port + " \"" + configFile + "\"") { UseShellExecute = false, RedirectStandardOutput = true });
                // Reading the first output line blocks until the service reports that it is
                // serving, so no start reaches for the URL too early.
                Assert.Contains("serving", service.StandardOutput.ReadLine());
                serviceUrl = "http://127.0.0.1:" + port;
            }
        }

        AppRun Start(bool withService)
        {
            return new AppRun(a =>
            {
                // LobbyApp.Opener goes first in PATH for every start. The service URL is set only
                // when asked for, so a start without it has no service to reach.
                a.Environment["PATH"] = LobbyApp.Opener + ":" + Environment.GetEnvironmentVariable("PATH");
                if (withService) a.Environment["CONFIGURATION_SERVICE_URL"] = serviceUrl;
            }, home);
        }

        static string Seen(AppRun app, string text)
        {
            // Earlier output is searched first because the line may have been printed before this
            // call; otherwise the method waits for the next match.
            return app.Output.FirstOrDefault(l => l.Contains(text)) ?? app.WaitFor(text);
        }

        /// <summary>Lists the startup screen until it shows <paramref name="text"/>.</summary>
        static void ShownOnScreen(AppRun app, string text)
        {
            // Tries up to 40 listings, 250 ms apart, for about ten seconds in all. Every line up
            // to the end marker is read even after the text is seen, so the next listing's reply
            // starts clean.
            for (int i = 0; i < 40; i++)
            {
                app.Send("screen StartupManager");
                bool shown = false;
                string line;
                while (!(line = app.WaitFor("[Start] screen")).Contains("[Start] screen end")) shown |= line.Contains(text);
                if (shown) return;
                System.Threading.Thread.Sleep(250);
            }
            throw new TimeoutException(text + " never shown");
        }

        [Fact]
        public void ServiceUrlsAreUsedAndCachedForAStartWithoutItAndANewerVersionIsOffered()
        {
            Configure("contentURL", "https://content.example/c/", "introduction", "https://guide.example/t.pdf",
                "availableAppVersion", "9.0", "appUpdateURL", "https://update.example/app");
            using (var app = Start(true))
            {
                app.ReachLobby();
                Seen(app, "Updating ProjectFolder URL to https://content.example/c/");
                app.Click("InfoButton");
                app.Click("SettingsGuidesButton");
                app.ClickToOpen("GuideIntroduction", "https://guide.example/t.pdf");
            }
            // The licence accepted, the lobby is reached at once and the answer offers the update.
            using (var app = Start(true))
            {
                app.ClickToOpen("AcceptButton", "https://update.example/app");
            }
            // Without the service URL the endpoint call fails, and the content URL stored in this
            // home by the earlier starts is used instead.
            using (var app = Start(false))
            {
                Assert.Contains("Cannot resolve destination host", app.WaitFor("ConfigurationManager Endpoint Error"));
                app.WaitFor("Using Cached Content URL");
                app.WaitFor("Updating ProjectFolder URL to https://content.example/c/");
                app.Click("OnboardingClose");
                app.WaitForState("startup=done");
                app.Click("InfoButton");
                app.Click("SettingsGuidesButton");
                app.ClickToOpen("GuideIntroduction", "https://guide.example/t.pdf");
            }
        }

        [Fact]
        public void KillSwitchStopsAtItsScreenAndAMinimumVersionAboveTheAppsOpensTheUpdate()
        {
            Configure("killSwitch", "1", "warning", "Notice", "killSwitchText", "Switched off");
            using (var app = Start(true))
            {
                app.WaitFor("Setting Screen to ScreenEULA");
                app.Click("StartupButton(Clone)");
                app.Click("OnboardingClose");
                app.WaitFor("Setting Screen to ScreenConfigurationEndpoint");
                System.Threading.Thread.Sleep(2000);
                app.WaitForState("startup=running");
                ShownOnScreen(app, "Switched off");
                // The kill-switch screen has no button.
                app.Send("click StartupButton(Clone)");
                app.WaitFor("[Start] failed: click StartupButton(Clone): not found");
            }
            Configure("killSwitch", "0", "minimumVersion", "9.0", "minimumVersionText", "Update the app", "appUpdateURL", "https://update.example/app");
            using (var app = Start(true))
            {
                app.Click("OnboardingClose");
                app.WaitFor("Setting Screen to ScreenConfigurationEndpoint");
                ShownOnScreen(app, "Update the app");
                app.ClickToOpen("StartupButton(Clone)", "https://update.example/app");
                app.WaitForState("startup=running");
            }
        }

        [Fact]
        public void DecliningTheLicenceQuitsTheApp()
        {
            using (var app = Start(false))
            {
                app.WaitFor("Setting Screen to ScreenEULA");
                // The [1] index picks the second button of that name on the licence screen.
                app.Click("StartupButton(Clone)[1]");
                app.WaitFor("[Start] Quit");
                // Declining must end the process within 20 seconds.
                Assert.True(app.Process.WaitForExit(20000));
            }
        }

        [Fact]
        public void AnOldSystemShowsTheUnsupportedScreenNotTheOutdatedOne()
        {
            // Built directly rather than through Start, so neither the service URL nor the PATH
            // change applies to this start.
            using (var app = new AppRun(a => a.Environment["WINDOWS_API_CONTRACT_VERSION"] = "0", home))
            {
                app.WaitFor("Setting Screen to ScreenEULA");
                app.Click("StartupButton(Clone)");
                app.Click("OnboardingClose");
                // The SDK host finds OS features missing; the app then has no SDK at all.
                app.WaitFor("Screen ScreenWindows10Outdated should not be shown");
                app.WaitFor("Setting Screen to ScreenWindowsDesktopUnsupported");
                app.Click("StartupButton(Clone)");
                app.WaitForState("mode=Lobby startup=done");
            }
        }

        public void Dispose()
        {
            // Both steps swallow failures so that cleanup never throws, for example when no
            // service was started or a file is still held open.
            try { service?.Kill(); } catch (Exception) { }
            try { Directory.Delete(home, true); } catch (Exception) { }
        }
    }
}
