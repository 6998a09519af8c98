/*
 * Starts the app end to end through AppRun with an empty temporary home, acts on it through its
 * standard input, and checks its output lines, its files under the home and its child processes in
 * /proc. The tests cover the startup screens and lobby, the three LocalServices children,
 * quitting, page messages through the web view, photo and video capture, the help tab's web view,
 * and a licence that stays accepted across starts. The SdkHost collection keeps xUnit from running
 * these alongside other tests of that collection.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace Tests
{
    [Collection("SdkHost")]
    public class AppStartTests
    {
        [Fact]
        public void StartRunsTheStartupScreensAndListsTheSavedProjectsInTheLobby()
        {
            var id = Guid.NewGuid();
            using (var app = new AppRun(a =>
            {
                Directory.CreateDirectory(a.ProjectsDir);
                // The preparation runs before the process starts, so the project file is already
                // in the projects folder when the lobby loads.
                File.WriteAllText(Path.Combine(a.ProjectsDir, id + ".proj"), "{\"Name\":\"Saved project\",\"Id\":\"" + id + "\",\"CreationDate\":\"2024-01-01T00:00:00\",\"LastOpenDate\":\"2024-01-01T00:00:00\"}");
            }))
            {
                string state = app.ReachLobby();
                Assert.EndsWith("projects=Saved project", state);
                // Passes only if the app wrote this line while starting.
                Assert.Contains(app.Output, l => l.Contains("Screen ScreenWindowsDesktopUnsupported should not be shown"));
            }
        }

        [Fact]
        public void StartJoinsTheSdkHostWebViewAndCameraAsChildren()
        {
            using (var app = new AppRun())
            {
                // WaitFor drops every line before the one it matches, so these three lines must
                // come in this order; a camera line before the web view's would be consumed, and
                // the third wait would time out.
                app.WaitFor("LEGO Remote Device SDK: state OK");
                app.WaitFor("host_WebView process started and ready");
                app.WaitFor("host_Camera process started and ready");
                // FindChildren keeps only processes whose parent is the app and whose cmdline
                // contains /LocalServices/.
                var names = app.FindChildren().Select(p => File.ReadAllText("/proc/" + p.Id + "/cmdline")).ToList();
                Assert.Equal(3, names.Count);
                foreach (string exe in new[] { "WeDo 2.0_LEGO Wireless SDK 2.x.exe", "WeDo 2.0_ContentViewer.exe", "WeDo 2.0_Camera.exe" })
                    Assert.Contains(names, n => n.Contains("/LocalServices/" + exe));
            }
        }

        [Fact]
        public void LobbyExitQuitsTheAppAndShutsDownItsChildren()
        {
            using (var app = new AppRun())
            {
                // The home starts with no saved projects, so the list after "projects=" is empty.
                Assert.EndsWith("projects=", app.ReachLobby());
                // The children are found while the app runs, since after it exits they are no
                // longer its children.
                var children = app.FindChildren();
                Assert.Equal(3, children.Count);
                app.Click("LobbyExitButton");
                app.WaitFor("[Start] Quit");
                Assert.True(app.Process.WaitForExit(20000));
                Assert.Equal(0, app.Process.ExitCode);
                // Not its own children: the test watches their /proc entries go.
                var end = DateTime.Now.AddSeconds(20);
                while (children.Any(c => Directory.Exists("/proc/" + c.Id)) && DateTime.Now < end) System.Threading.Thread.Sleep(200);
                Assert.DoesNotContain(children, c => Directory.Exists("/proc/" + c.Id));
            }
        }

        [Fact]
        public void WebViewLoadsItsPageAndPassesPageMessagesToTheHandler()
        {
            using (var app = new AppRun())
            {
                app.ReachLobby();
                app.WaitForState("web=loaded");
                // The js command runs this script in the page, which passes the message to the
                // app's handler; the handler must report type Language and the argument
                // timestamp=5 as a key and value.
                app.Send("js window.external.notify('UnityMessage:Language?timestamp=5')");
                app.WaitFor("Logging WebViewMessage for type Language");
                Assert.Contains("Arg Key: timestamp with value 5", app.WaitFor("Language :: "));
            }
        }

        [Fact]
        public void CaptureToolTakesAPhotoAndRecordsAVideoThroughTheCameraChild()
        {
            using (var app = new AppRun())
            {
                app.ReachLobby();
                // AppRun creates Pictures at start, and captures are expected in its WeDo folder.
                string media = Path.Combine(app.Home, "Pictures", "WeDo");
                app.Send("capture on");
                app.Send("capture photo");
                app.WaitFor("Captured Photo");
                Assert.Single(Directory.GetFiles(media, "*.jpg"));
                app.Send("capture video");
                // Stopping before the recording has started would leave no video to save.
                app.WaitFor("[Start] capture video: True");
                app.Send("capture stop");
                app.WaitFor("Captured Video");
                Assert.Single(Directory.GetFiles(media, "*.mp4"));
            }
        }

        [Fact]
        public void WebViewShowsWithItsInsetsAndHidesAsTheHelpTabOpensAndCloses()
        {
            using (var app = new AppRun())
            {
                app.ReachLobby();
                app.Click("NewProject");
                app.WaitForState("mode=Programming");
                app.Click("HelpTopBarGroup");
                // The state must show the web view and these insets.
                app.WaitForState("shown=True insets=86,0,1920x994");
                app.Click("HelpTopBarGroup");
                app.WaitForState("shown=False");
            }
        }

        [Fact]
        public void LicenceAcceptedOnceIsNotAskedForOnTheNextStart()
        {
            // Passing the home makes AppRun leave it in place on Dispose, so the second run sees
            // what the first one saved; the finally block deletes it.
            string home = Path.Combine(Path.GetTempPath(), "apphome-" + Guid.NewGuid().ToString("N"));
            try
            {
                using (var app = new AppRun(null, home))
                {
                    app.ReachLobby();
                    app.Click("LobbyExitButton");
                    // The first run has exited before the second starts on the same home.
                    Assert.True(app.Process.WaitForExit(20000));
                }
                using (var app = new AppRun(null, home))
                {
                    // Only the first "Setting Screen to" line is checked, and it must not name the
                    // licence screen.
                    Assert.DoesNotContain("ScreenEULA", app.WaitFor("Setting Screen to"));
                }
            }
            finally
            {
                try { Directory.Delete(home, true); } catch (Exception) { }
            }
        }
    }
}
