/*
 * Drives the app's lobby through AppRun, which runs the app and takes text commands, and checks
 * both its screen and the files it leaves in the projects folder. LobbyApp starts one app with the
 * desktop opener first on PATH and brings it to the lobby. LobbyTests all share that single app
 * through xUnit's class fixture, so each test acts on whatever screen the others left behind.
 * LobbyOwnStartTests start their own apps, often twice on one home folder, because they check what
 * a restart keeps or they change the projects and language. Both classes are in the SdkHost
 * collection, so xUnit runs them one at a time.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
    /// <summary>One started app in its lobby, with the desktop opener stand-in on its PATH.</summary>
    public sealed class LobbyApp : IDisposable
    {
        /// <summary>
        /// The folder three levels above the test assembly's own folder, joined with stubs/desktop
        /// and made absolute. It is computed once per test run, and Start puts it ahead of the
        /// inherited PATH.
        /// </summary>
        public static readonly string Opener = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(new Uri(typeof(LobbyApp).Assembly.CodeBase).LocalPath), "../../../stubs/desktop"));
        /// <summary>
        /// Built in the constructor and shared by every test in LobbyTests; Dispose ends it when
        /// xUnit discards the fixture.
        /// </summary>
        public readonly AppRun App;

        public LobbyApp()
        {
            // No home, locale or preparation is given, so AppRun receives a null home and LANG
            // stays as inherited.
            App = Start();
            App.ReachLobby();
        }

        /// <summary>A saved project with a file in its data folder.</summary>
        public static void Seed(AppRun app, string name, DateTime opened)
        {
            // Each project gets a fresh id, so seeding the same name twice gives two separate
            // projects rather than overwriting one.
            var id = Guid.NewGuid();
            Directory.CreateDirectory(Path.Combine(app.ProjectsDir, id.ToString()));
            // The data folder's notes.txt holds the project's name, so a later copy, export or
            // import can be traced back to the project it came from.
            File.WriteAllText(Path.Combine(app.ProjectsDir, id + "/notes.txt"), name);
            // Creation and last-open dates are both written in the sortable "s" form; the lobby's
            // "ago" texts and its tile order are checked against the last-open date.
            File.WriteAllText(Path.Combine(app.ProjectsDir, id + ".proj"), "{\"Name\":\"" + name + "\",\"Id\":\"" + id + "\",\"CreationDate\":\"" + opened.ToString("s") + "\",\"LastOpenDate\":\"" + opened.ToString("s") + "\"}");
        }

        /// <summary>
        /// Every argument is optional. Home is passed to AppRun as given, null included. Locale
        /// sets LANG only when given. Prepare runs last inside the setup callback, after PATH and
        /// LANG are set, so it can override either one and seed files into the home.
        /// </summary>
        public static AppRun Start(string home = null, string locale = null, Action<AppRun> prepare = null)
        {
            return new AppRun(a =>
            {
                // The opener's folder comes first, with ':' as the separator, so its desktop
                // program is found before any system one.
                a.Environment["PATH"] = Opener + ":" + Environment.GetEnvironmentVariable("PATH");
                if (locale != null) a.Environment["LANG"] = locale;
                prepare?.Invoke(a);
            }, home);
        }

        /// <summary>Clicks the lobby's exit and waits for the app to end.</summary>
        public static void Exit(AppRun app)
        {
            app.Click("LobbyExitButton");
            app.WaitFor("[Start] Quit");
            // WaitForExit returns false after 20 seconds instead of throwing, so the assert is
            // what fails the test if the app hangs.
            Assert.True(app.Process.WaitForExit(20000));
        }

        /// <summary>
        /// Ends the shared app once every test in LobbyTests has run.
        /// </summary>
        public void Dispose() => App.Dispose();
    }

    /// <summary>
    /// Being in the SdkHost collection with the other app test classes keeps xUnit from running
    /// them in parallel.
    /// </summary>
    [Collection("SdkHost")]
    public class LobbyTests : IClassFixture<LobbyApp>
    {
        readonly AppRun app;

        /// <summary>
        /// xUnit builds one LobbyApp for the class and gives the same instance to every test, so
        /// all tests act on one running app.
        /// </summary>
        public LobbyTests(LobbyApp lobby) { app = lobby.App; }

        /// <summary>
        /// Checks that an object is absent. The click is sent raw rather than through Click, and
        /// the reply line, whether it is a clicked line or a failed one, must contain "not found".
        /// </summary>
        void NotShown(string name)
        {
            app.Send("click " + name);
            Assert.Contains("not found", app.WaitFor("[Start] clicked: ", "[Start] failed: click"));
        }

        [Fact]
        public void InfoPanelSlidesInAndOutAndItsMenuShowsOnePageAtATime()
        {
            // The panel's first screen line, read while it is shut, is the baseline: opening must
            // change it and closing must bring it back exactly.
            string panelShut = app.Screen("InfoPanel")[0];
            app.Click("InfoButton");
            // Half a second lets the slide finish before the panel's line is read again.
            System.Threading.Thread.Sleep(500);
            Assert.NotEqual(panelShut, app.Screen("InfoPanel")[0]);
            Assert.EndsWith("sprite=LobbyInfoButtonSelected@2x", app.Screen("InfoButton")[0]);
            app.Click("SettingsGuidesButton");
            // On the guides page the language list's English entry is absent, which shows that
            // only one menu page is visible at a time.
            NotShown("English");
            // The menu is left on its language page with English chosen before the panel is shut.
            app.Click("SettingsLanguageButton");
            app.Click("English");
            app.Click("InfoButton");
            System.Threading.Thread.Sleep(500);
            Assert.Equal(panelShut, app.Screen("InfoPanel")[0]);
            Assert.EndsWith("sprite=LobbyInfoButton@2x", app.Screen("InfoButton")[0]);
        }

        [Fact]
        public void PolicyAndGuideLinksGoToTheDesktopOpener()
        {
            // ClickToOpen takes a button and the address that must reach the desktop opener when
            // that button is clicked.
            app.Click("SettingsAboutButton");
            app.ClickToOpen("PrivacyPolicyButton", "https://www.vendor.example/en-us/legal/notices-and-policies/privacy-policy");
            app.ClickToOpen("CookiePolicyButton", "https://www.vendor.example/en-us/legal/cookies/cookie-policy");
            // English has the computational thinking guides, not the science ones.
            app.Click("SettingsGuidesButton");
            // The science guide for teachers is absent from the English guides.
            NotShown("GuideTeacherScience");
            app.ClickToOpen("GuideToolbox", "https://education.vendor.example/downloads/teacher-guides/en-us/toolbox.pdf");
            // As at the end of the other settings tests, the menu is left on its language page.
            app.Click("SettingsLanguageButton");
        }

        [Fact]
        public void TeacherResourcesOpenTheirLinksAndTipsAndClose()
        {
            // Follows a link, steps into the tips slides, then closes both layers in order, the
            // slides first.
            app.Click("ButtonTeacherResources");
            app.ClickToOpen("LinkLessonPlans", "https://education.vendor.example/lessons");
            app.Click("LinkTeacherTips");
            app.Click("TeacherResourcesSlidesClose");
            app.Click("TeacherResourcesClose");
            // One second for the closing to finish; after it, LinkSupport must no longer be found.
            System.Threading.Thread.Sleep(1000);
            NotShown("LinkSupport");
        }

        [Fact]
        public void TourReplaysFromTheSettingsAndCloses()
        {
            app.Click("SettingsSettingsButton");
            app.Click("ReplayIntroductionButton");
            // Toggle#3 jumps straight to an onboarding page whose title is checked; the right
            // arrow then moves one page on.
            app.Click("Toggle#3");
            Assert.EndsWith("text=\"Build a program\"", app.Screen("OnboardingTitle")[0]);
            app.Click("OnboardingRight");
            Assert.EndsWith("text=\"Press play\"", app.Screen("OnboardingTitle")[0]);
            app.Click("OnboardingClose");
            // After a second for closing, the close button itself must be gone.
            System.Threading.Thread.Sleep(1000);
            NotShown("OnboardingClose");
            // Leaves the settings menu on its language page.
            app.Click("SettingsLanguageButton");
        }

        [Fact]
        public void QuickStartAndClassroomProjectsOpenTheLibrary()
        {
            // Quick start must tell the web page to open the library at one fixed project id, and
            // the app must then reach programming mode.
            app.Click("QuickStartButton");
            app.WaitFor("window.goto('index.html#library/50073bec-7b47-4014-b7f3-1c6fd174c113')");
            app.WaitForState("mode=Programming");
            // HomeTopbarGroup goes back to the lobby; the fully loaded lobby state is awaited
            // before the next button is clicked.
            app.Click("HomeTopbarGroup");
            app.WaitForState("mode=Lobby startup=done lobby=loaded");
            // Classroom projects opens the library with no project id.
            app.Click("ButtonClassroomProjects");
            app.WaitFor("window.goto('index.html#library')");
            app.WaitForState("mode=Programming");
            app.Click("HomeTopbarGroup");
            app.WaitForState("mode=Lobby startup=done lobby=loaded");
        }
    }

    /// <summary>Jobs that need a start of their own: their result shows at the next start, or they change the lobby's projects or language.</summary>
    [Collection("SdkHost")]
    public class LobbyOwnStartTests
    {
        /// <summary>
        /// Only builds the path: a folder under the temp path named with the 32 hex digits of a
        /// fresh Guid. The tests that use it delete it recursively at their end.
        /// </summary>
        static string NewHome() => Path.Combine(Path.GetTempPath(), "apphome-" + Guid.NewGuid().ToString("N"));

        [Fact]
        public void LanguageComesFromTheLocaleThenTheChoiceIsKept()
        {
            // One home serves both starts, so the second start sees what the first one saved.
            string home = NewHome();
            // With an Arabic system locale, the first start must take its language from the
            // locale.
            using (var app = LobbyApp.Start(home, "ar_EG.UTF-8"))
            {
                Assert.EndsWith(" arabic", app.WaitFor("Setting Application Language Based on System: "));
                app.ReachLobby();
                // The tooltip's close text is not yet the English "Close"; choosing English must
                // change it at once.
                Assert.DoesNotContain(app.Screen("SettingsTooltipClose"), l => l.EndsWith("text=\"Close\""));
                app.Click("English");
                Assert.Contains(app.Screen("SettingsTooltipClose"), l => l.EndsWith("text=\"Close\""));
                // After a clean exit, the log must name English as the chosen language and report
                // no load failure.
                LobbyApp.Exit(app);
                Assert.Contains(app.Output, l => l.EndsWith("Application Language selectedLanguageName=English"));
                Assert.DoesNotContain(app.Output, l => l.Contains("Failed to load"));
            }
            // Same home and same Arabic locale: the language must now come from the saved choice,
            // and the system-locale line must never appear.
            using (var app = LobbyApp.Start(home, "ar_EG.UTF-8"))
            {
                // The finally removes the home even when an assertion fails; it runs before the
                // second app is disposed.
                try
                {
                    app.WaitFor("Application Language selectedLanguageName=English");
                    Assert.DoesNotContain(app.Output, l => l.Contains("Based on System"));
                }
                finally { Directory.Delete(home, true); }
            }
        }

        [Fact]
        public void ProjectsOpenRenameDuplicateAndDeleteOnDisk()
        {
            // Two projects are seeded before the app starts: A, last opened three days ago, and B,
            // two hours ago.
            using (var app = LobbyApp.Start(prepare: a =>
            {
                LobbyApp.Seed(a, "Seeded A", DateTime.Now.AddDays(-3));
                LobbyApp.Seed(a, "Seeded B", DateTime.Now.AddHours(-2));
            }))
            {
                // Reads every .proj file, pulls its Name out with a regex and sorts the names, so
                // the files on disk can be compared in any order.
                Func<string[]> names = () => Directory.GetFiles(app.ProjectsDir, "*.proj").Select(f => Regex.Match(File.ReadAllText(f), "\"Name\":\"([^\"]*)\"").Groups[1].Value).OrderBy(n => n).ToArray();
                app.ReachLobby();
                // The most recently opened project comes first.
                var tiles = app.Screen("ProjectPanelContent");
                // FindIndex returns -1 when a text is missing, hence the 0 <= recent check; recent
                // < old means B's tile comes before A's.
                int recent = tiles.FindIndex(l => l.EndsWith("text=\"2 hours ago\"")), old = tiles.FindIndex(l => l.EndsWith("text=\"3 days ago\""));
                Assert.True(0 <= recent && recent < old);
                // Opening the second tile, A, and leaving it makes A the most recently opened
                // project.
                app.Click("LobbyProject(Clone)[1]");
                app.WaitForState("mode=Programming");
                app.Click("HomeTopbarGroup");
                app.WaitForState("mode=Lobby startup=done lobby=loaded");

                // Tile 0 is the one opened last, A. A taken name gets an index; an empty one keeps the name.
                app.Click("ProjectEditButton[0]");
                // Typing B's exact name as A's title must yield Seeded B-1.
                app.Do("type @TitleInput[0] Seeded B", "[Start] typed: ");
                app.Click("ProjectEditButton[0]");
                // An empty title is typed next; the name must stay Seeded B-1.
                app.Do("type @TitleInput[0] ", "[Start] typed: ");
                // The lobby's list and the files on disk must both show the same two names.
                app.WaitForState("projects=Seeded B|Seeded B-1");
                Assert.Equal(new[] { "Seeded B", "Seeded B-1" }, names());

                app.Click("ProjectEditButton[0]");
                // Duplicating Seeded B-1 appends a further index, giving Seeded B-1-1.
                app.Click("ProjectDuplicate");
                app.WaitForState("projects=Seeded B|Seeded B-1|Seeded B-1-1");
                // Single throws unless exactly one .proj names the copy. Dropping its extension
                // gives the copy's data folder, whose notes.txt still holds A's seeded text, so
                // the data was copied.
                string copy = Directory.GetFiles(app.ProjectsDir, "*.proj").Single(f => File.ReadAllText(f).Contains("Seeded B-1-1"));
                Assert.Equal("Seeded A", File.ReadAllText(Path.Combine(Path.ChangeExtension(copy, null), "notes.txt")));

                // The copy comes first; the original is deleted.
                app.Click("ProjectEditButton[1]");
                // The first attempt is cancelled and must keep the project; only the second
                // attempt, accepted, deletes it.
                app.Click("ProjectDelete");
                app.Click("CancelButton");
                app.Click("ProjectEditButton[1]");
                app.Click("ProjectDelete");
                app.Click("AcceptButton");
                app.WaitForState("projects=Seeded B|Seeded B-1-1");
                Assert.Equal(new[] { "Seeded B", "Seeded B-1-1" }, names());
                // Exactly two data folders remain, so the delete removed the original's folder as
                // well as its .proj file.
                Assert.Equal(2, Directory.GetDirectories(app.ProjectsDir).Length);

                app.Click("InfoButton");
                app.Click("SettingsSettingsButton");
                // Delete-all is reached from the settings page and must be accepted.
                app.Click("DeleteAllProjectsButton");
                app.Click("AcceptButton");
                // Polls up to 20 times at 250 ms, about five seconds, until the state ends with an
                // empty projects list; after that no file or folder may remain.
                for (int i = 0; i < 20 && !app.WaitForState("projects=").EndsWith("projects="); i++) System.Threading.Thread.Sleep(250);
                Assert.Empty(Directory.GetFileSystemEntries(app.ProjectsDir));
            }
        }

        [Fact]
        public void ExportWritesTheArchiveWhereTheUserSaysAndImportAddsItAsATile()
        {
            string archive = null;
            // Japanese locale, with one seeded project named Car.
            using (var app = LobbyApp.Start(locale: "ja_JP.UTF-8", prepare: a =>
            {
                LobbyApp.Seed(a, "Car", DateTime.Now);
                // The dialog's answer lacks the archive's extension, which the export adds.
                a.Environment["FILE_DIALOG_ANSWER"] = Path.Combine(a.Home, "Car");
                // Records where the export should write: the answered path plus the archive
                // extension.
                archive = Path.Combine(a.Home, "Car.wedo");
            }))
            {
                app.ReachLobby();
                // With only one project, the unindexed ProjectEditButton is that project's tile.
                app.Click("ProjectEditButton");
                app.Click("ProjectExport");
                // Polls up to 40 times at 250 ms, about ten seconds, for the archive to appear.
                for (int i = 0; i < 40 && !File.Exists(archive); i++) System.Threading.Thread.Sleep(250);
                Assert.True(File.Exists(archive));
                // Exported again after a change, the archive is replaced.
                DateTime first = File.GetLastWriteTimeUtc(archive);
                // The single data folder's notes change, so the second export differs from the
                // first.
                File.WriteAllText(Path.Combine(Directory.GetDirectories(app.ProjectsDir).Single(), "notes.txt"), "Car, changed");
                app.Click("ProjectEditButton");
                app.Click("ProjectExport");
                // Waits until the archive's write time moves past the first export's.
                for (int i = 0; i < 40 && File.GetLastWriteTimeUtc(archive) == first; i++) System.Threading.Thread.Sleep(250);
                Assert.NotEqual(first, File.GetLastWriteTimeUtc(archive));

                // The answered path holds no archive: nothing is added.
                app.Click("ImportProject");
                // Import reads the answered path, which has no extension and holds nothing yet.
                // The list must stay Car, a file-not-found message must be logged, and no
                // exception line may appear.
                app.WaitForState("projects=Car");
                Assert.Contains(app.Output, l => l.Contains("Could not find file"));
                Assert.DoesNotContain(app.Output, l => l.Contains("Exception"));

                // Copying the archive to the answered path makes the next import succeed.
                File.Copy(archive, Path.Combine(app.Home, "Car"));
                app.Click("ImportProject");
                // The import takes the name already in use with an index, Car-1. Its notes hold
                // the changed text, so the archive carried the second export.
                app.WaitForState("projects=Car|Car-1");
                string imported = Directory.GetFiles(app.ProjectsDir, "*.proj").Single(f => File.ReadAllText(f).Contains("Car-1"));
                Assert.Equal("Car, changed", File.ReadAllText(Path.Combine(Path.ChangeExtension(imported, null), "notes.txt")));
                // After the import button, the new tile comes first.
                var titles = app.Screen("ProjectPanelContent").Where(l => l.Contains("TitleText")).ToList();
                Assert.EndsWith("text=\"Car-1\"", titles[0]);
            }
        }

        [Fact]
        public void IntroductionToggleAndTooltipAreObeyedAtTheNextStart()
        {
            // Both starts share this home, so the second one sees the settings the first one
            // saved.
            string home = NewHome();
            using (var app = LobbyApp.Start(home))
            {
                app.ReachLobby();
                // Closes the settings tooltip and turns the introduction off, then exits so that
                // both choices are saved.
                app.Click("SettingsTooltipClose");
                app.Click("InfoButton");
                app.Click("SettingsSettingsButton");
                app.Click("IntroductionToggle");
                LobbyApp.Exit(app);
            }
            using (var app = LobbyApp.Start(home))
            {
                try
                {
                    // The log must say that onboarding is skipped, and the tooltip's close button
                    // must be gone; the raw click does the same check as LobbyTests.NotShown,
                    // which this class cannot call.
                    app.WaitForState("mode=Lobby startup=done lobby=loaded");
                    Assert.Contains(app.Output, l => l.Contains("Screen ScreenOnboarding should not be shown"));
                    app.Send("click SettingsTooltipClose");
                    Assert.Contains("not found", app.WaitFor("[Start] clicked: ", "[Start] failed: click"));
                }
                finally { Directory.Delete(home, true); }
            }
        }
    }
}
