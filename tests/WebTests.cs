/*
 * Exercises the app's web view from the app side. Tab clicks must produce the expected page
 * navigations and frame sizes, messages posted the way the page script posts them must be
 * answered, and the notes tool and block hint must act on the project and canvas. WebApp starts
 * one app for the whole class through IClassFixture. Each test's constructor brings that shared
 * run back to a fresh project in programming mode, so the tests may run in any order and may leave
 * the app wherever they end.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace Tests
{
    /// <summary>One started app, past the startup screens, for the web tabs' jobs.</summary>
    public sealed class WebApp : IDisposable
    {
        /// <summary>
        /// Started on construction and disposed with the fixture, after all of the class's tests
        /// have run.
        /// </summary>
        public readonly AppRun App = new AppRun();

        public WebApp() { App.ReachLobby(); }

        public void Dispose() { App.Dispose(); }
    }

    /// <summary>The web tabs, the page's messages, the notes tool and the ghost hand, each from a new
    /// project on the canvas; the page's side is given as its script would send it.</summary>
    [Collection("SdkHost")]
    public class WebTests : IClassFixture<WebApp>
    {
        readonly AppRun app;

        public WebTests(WebApp web)
        {
            app = web.App;
            // A test that ended on the canvas is taken back to the lobby first, because a new
            // project is opened from there.
            if (app.WaitForState("startup=done").Contains("mode=Programming"))
            {
                app.Click("HomeTopbarGroup");
                app.WaitForState("mode=Lobby");
            }
            app.Click("NewProject");
            app.WaitForState("mode=Programming");
        }

        /// <summary>
        /// Fails the test when the reply to the command carries the failure marker.
        /// </summary>
        void Act(string command, string done) { Assert.DoesNotContain("[Start] failed: ", app.Do(command, done)); }

        /// <summary>
        /// Calls window.external.notify with the UnityMessage: prefix, the way the page reports to
        /// the app.
        /// </summary>
        void Page(string message) { app.Send("js window.external.notify('UnityMessage:" + message + "')"); }

        void ScreenUntil(string address, Func<System.Collections.Generic.List<string>, bool> shown)
        {
            // Polls up to 40 times at 250 ms, then asserts on one more listing, so a timeout fails
            // with the condition false.
            for (int i = 0; i < 40 && !shown(app.Screen(address)); i++) Thread.Sleep(250);
            Assert.True(shown(app.Screen(address)));
        }

        [Fact]
        public void TabsLoadTheirPagesSlideTheWebFrameAndGiveTheCanvasBack()
        {
            app.Click("LibraryTopBarGroup");
            app.WaitFor("window.goto('index.html#library')");
            Page("ViewLoadingComplete?ViewId=library");
            app.WaitForState("shown=True insets=86,0,1920x994");
            // Once the page reports it has loaded, the frame slides in, and its listed size ends
            // in 1365x707.
            ScreenUntil("WebViewFrameRectTransform", s => s[0].EndsWith(" 1365x707"));
            Act("click ContentLibrarySubButton", "window.goto('index.html#library')");
            app.Click("ModelsTopBarGroup");
            app.WaitFor("window.goto('index.html#models-inspiration')");
            Act("click ModelLibraryProgramming", "window.goto('index.html#models-programming')");
            app.Click("SDTTopBarGroup");
            app.WaitFor("window.goto('index.html#documentation')");
            app.Click("HelpTopBarGroup");
            app.WaitFor("window.goto('index.html#help')");
            // Clicking the tab already shown hides the web view, and the frame's height drops to
            // zero.
            app.Click("HelpTopBarGroup");
            app.WaitForState("shown=False");
            ScreenUntil("WebViewFrameRectTransform", s => s[0].EndsWith(" 1365x0"));
            app.Click("HomeTopbarGroup");
            app.WaitForState("mode=Lobby");
        }

        [Fact]
        public void PageMessagesDriveTheAppAndAreAnswered()
        {
            app.Click("LibraryTopBarGroup");
            app.WaitFor("window.goto('index.html#library')");
            Page("ApplicationDataPath");
            app.WaitFor("window.setSDTPath('file://" + app.ProjectsDir + "/");
            Page("ProjectDataPath");
            app.WaitFor("window.setProjectPath('file://");
            Page("CurrentLocationRequest");
            app.WaitFor("window.goto('index.html#library')");
            Page("Language?Request=Current");
            app.WaitFor("unityEmitMessage('LanguageChange', 'ENUS')");
            Page("LockedStatus");
            app.WaitFor("window.setLockedStatus(false)");
            Page("AnalyticStateHelp?Section=blocks");
            app.WaitFor("[Tracking] help blocks");
            Page("UpdateWebViewSize?Size=Half");
            app.WaitForState("insets=86,0,1920x365");
            // The return URL is decoded and its CL: prefix dropped: %23 and %2F become # and /, so
            // the Library tab later goes to index.html#library/snail.
            Page("UpdateReturnURL?URL=CL:index.html%23library%2Fsnail");
            // The page's image getter is replaced with one that returns a fixed data URL, so the
            // export writes a known small JPEG under Pictures in the app's home.
            app.Send("js window.getExportImage = function () { return 'data:image/jpeg;base64,/9j/2Q=='; }");
            Page("Export?Type=Image");
            app.WaitFor("window.ExportDone()");
            Assert.Contains(Directory.GetFiles(Path.Combine(app.Home, "Pictures", "WeDo"), "*.jpg"), f => File.ReadAllBytes(f).Length == 4);
            app.Click("ModelsTopBarGroup");
            // After the Models click, the view stays hidden until its page reports that loading is
            // done.
            app.WaitForState("shown=False");
            Page("ViewLoadingComplete?ViewId=models");
            app.WaitForState("shown=True");
            app.Click("LibraryTopBarGroup");
            app.WaitFor("window.goto('index.html#library/snail')");
            Page("NavigateToLobby");
            app.WaitForState("mode=Lobby");
        }

        [Fact]
        public void NotesToolTalksToThePageAndKeepsItsNotesAndLockWithTheProject()
        {
            // The newest project file is the one the constructor just created, and its file name
            // is the id the page is asked about.
            string project = Directory.GetFiles(app.ProjectsDir, "*.proj").OrderBy(File.GetLastWriteTime).Last();
            string id = Path.GetFileNameWithoutExtension(project);
            app.Click("SDTTopBarGroup");
            app.WaitFor("window.goto('index.html#documentation')");
            Page("ViewLoadingComplete?ViewId=documentation");
            app.WaitForState("shown=True");
            Act("click add", "window.unityEmitMessage('add')");
            Page("UpdateButtonState?DisableButton=tabs");
            ScreenUntil("tabs", s => s[0].Contains(" disabled"));
            Page("FormatAdorner?State=Show");
            app.WaitFor("Format Adorner Show");
            Act("click textsizelarge", "window.unityEmitMessage('textsizelarge')");
            Act("click lock", "window.unityEmitMessage('lock')");
            // The stubbed getter returns SAVEDATA_, the id, @ and the notes JSON; only the JSON
            // part is handed back later through loadProject.
            app.Send("js window.getProject = function (id) { return 'SAVEDATA_" + id + "@{\"page\":\"my notes\"}'; }");
            // Closing the notes tab makes the app fetch the notes by id and save them. The file is
            // polled because that write happens later.
            app.Click("SDTTopBarGroup");
            app.WaitFor("window.getProject('" + id + "')");
            for (int i = 0; i < 40 && !File.ReadAllText(project).Contains("my notes"); i++) Thread.Sleep(250);
            // The lock clicked earlier is saved with the project and is reported back as true
            // below.
            Assert.Contains("\"SDTLockedState\":true", File.ReadAllText(project));
            app.Click("SDTTopBarGroup");
            Page("LoadProject");
            app.WaitFor("window.loadProject({\"page\":\"my notes\"})");
            Page("LockedStatus");
            app.WaitFor("window.setLockedStatus(true)");
        }

        [Fact]
        public void BlockDragHintRunsTheGhostHandUntilTheBlockIsAttachedToTheStartBlock()
        {
            Act("drag Start to 600,600", "[Start] dragged: ");
            app.Click("LibraryTopBarGroup");
            Page("ShowBlockDragHint?StartBlock=MotorPower");
            ScreenUntil("ProgrammingCanvas", s => s.Contains("[Start] strip MotorPower(NumberInput=8)"));
            // The pause checks that the hint's block stays on the canvas rather than vanishing.
            Thread.Sleep(2000);
            Assert.Contains("[Start] strip MotorPower(NumberInput=8)", app.Screen("ProgrammingCanvas"));
            Act("drag MotorPower to 800,600", "[Start] dragged: ");
            ScreenUntil("ProgrammingCanvas", s => s.Count(l => l.StartsWith("[Start] strip")) == 1);
            // The pause shows that the hint has stopped, because the canvas still holds only the
            // joined strip.
            Thread.Sleep(3000);
            Assert.Equal(new[] { "[Start] strip Start > MotorPower(NumberInput=8)" }, app.Screen("ProgrammingCanvas").Where(l => l.StartsWith("[Start] strip")));
        }
    }
}
