/*
 * Tests the connection center against simulated hubs, with the app started under settings passed
 * as environment variables. HubApp starts the app once with four simulated hubs and opens a new
 * project. The HubAppTests tests share it, so each ends with its hubs disconnected, the center
 * closed and any simulated hub state it changed put back. The static helpers are also used by
 * HubAppSettingsTests, which starts an app of its own in each test and disposes it. Connect,
 * Disconnect, OpenCenter and Close each act and then poll with ScreenUntil until the listing shows
 * the result, so the next step starts from a settled screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace Tests
{
    /// <summary>One app in a project with four simulated hubs in range, shared by the jobs that leave the hubs as they found them.</summary>
    public sealed class HubApp : IDisposable
    {
        /// <summary>
        /// Four hubs, the count OpenCenter is asked to wait for in these tests.
        /// </summary>
        public readonly AppRun App = HubAppTests.Start("SIMULATED_HUBS=4");

        public HubApp() { HubAppTests.OpenProject(App); }

        public void Dispose() => App.Dispose();
    }

    [Collection("SdkHost")]
    public class HubAppTests : IClassFixture<HubApp>
    {
        readonly AppRun app;

        public HubAppTests(HubApp hubApp) { app = hubApp.App; }

        /// <summary>Starts the app with settings ("NAME=value") in its environment.</summary>
        public static AppRun Start(params string[] settings) =>
            new AppRun(run => { foreach (string setting in settings) run.Environment[setting.Split('=')[0]] = setting.Split('=')[1]; });

        public static void OpenProject(AppRun app)
        {
            app.ReachLobby();
            app.Click("NewProject");
            app.WaitForState("mode=Programming");
        }

        /// <summary>Screens the object until the listing passes <paramref name="ok"/>.</summary>
        public static List<string> ScreenUntil(AppRun app, string address, Func<List<string>, bool> ok)
        {
            // Reads the listing up to 41 times, 250 ms apart, about ten seconds in all, and times
            // out with the last listing as the message.
            for (int i = 0; ; i++)
            {
                List<string> listing = app.Screen(address);
                if (ok(listing)) return listing;
                if (i == 40) throw new TimeoutException(string.Join("\n", listing));
                Thread.Sleep(250);
            }
        }

        /// <summary>The hub list's rows, top to bottom: each row's address, the hub's name shown in it
        /// and its disconnect button's address (a connected hub's).</summary>
        public static List<(string Row, string Name, string Disconnect)> Rows(List<string> listing)
        {
            // Lines come in screen order, a row's line before its name and button, so the name and
            // button lines fill in the row opened last.
            var rows = new List<(string Row, string Name, string Disconnect)>();
            foreach (string line in listing)
            {
                // The name is group 2 because group 1 is the optional "[n]" suffix of DeviceName.
                Match row = Regex.Match(line, @"(DetectedDevice\(Clone\)(\[\d+\])?) @"), name = Regex.Match(line, @" DeviceName(\[\d+\])? @.* text=""(.*)"""), button = Regex.Match(line, @"(DisconnectDeviceButton(\[\d+\])?) @");
                if (row.Success) rows.Add((row.Groups[1].Value, null, null));
                else if (name.Success) rows[rows.Count - 1] = (rows[rows.Count - 1].Row, name.Groups[2].Value, null);
                else if (button.Success) rows[rows.Count - 1] = (rows[rows.Count - 1].Row, rows[rows.Count - 1].Name, button.Groups[1].Value);
            }
            return rows;
        }

        /// <summary>
        /// Single throws when no row, or more than one, shows that name.
        /// </summary>
        static (string Row, string Name, string Disconnect) Hub(AppRun app, string hub) => Rows(app.Screen("HubDialogPanel(Clone)")).Single(r => r.Name == hub);

        public static string Row(AppRun app, string hub) => Hub(app, hub).Row;

        public static void Disconnect(AppRun app, string hub)
        {
            app.Click(Hub(app, hub).Disconnect);
            // The disconnect is done once the hub's row lists the "splice" sprite.
            ScreenUntil(app, Row(app, hub), l => l.Any(s => s.Contains("sprite=splice")));
        }

        public static List<string> OpenCenter(AppRun app, int hubs)
        {
            app.Click("OpenConnectionCenterButton");
            return Opened(app, hubs);
        }

        /// <summary>Waits for the center to have slid in (a close is ignored while it slides) with a row for each hub.</summary>
        static List<string> Opened(AppRun app, int hubs) =>
            ScreenUntil(app, "DialogManager", l => Rows(l).Count(r => r.Name != null) == hubs && l.Any(s => s.Contains("ConnectionCenter(Clone) @1620,540 600x1080")));

        public static void Connect(AppRun app, string hub)
        {
            // Tapping the row connects; the test then waits for the page script's connected-state
            // call in the output and for the row's connected frame.
            app.Click(Row(app, hub));
            app.WaitFor("window.setConnectedState('true')");
            ScreenUntil(app, Row(app, hub), l => l.Any(s => s.Contains("sprite=connectionHubDialogConnectedFrame")));
        }

        static void Close(AppRun app, string how)
        {
            app.Click(how);
            // Closed once DialogManager no longer lists the center.
            ScreenUntil(app, "DialogManager", l => !l.Any(s => s.Contains("ConnectionCenter(Clone)")));
        }

        [Fact]
        public void TheConnectionCenterSlidesInListsEachHubInRangeAndCloses()
        {
            List<string> center = OpenCenter(app, 4);
            // The names are sorted before the comparison, so only the set of hubs is checked.
            Assert.Equal(new[] { "Sim Hub", "Sim Hub 2", "Sim Hub 3", "Sim Hub 4" }, Rows(center).Select(r => r.Name).OrderBy(n => n));
            Assert.Contains(center, l => l.Contains("ImageHub") && l.Contains("sprite=connectionCenterTipHub"));
            // The center button sits at x 1260 while the center is open and at 1860 once it
            // closes.
            Assert.Contains(app.Screen("ConnectionCenterButton"), l => l.Contains("ConnectionCenterButton @1260,"));
            app.Click("RefreshButton");
            // A refresh still lists the same four hubs.
            Assert.Equal(4, Rows(app.Screen("HubDialogPanel(Clone)")).Count);
            Close(app, "Header/CloseButton");
            Assert.Contains(app.Screen("ConnectionCenterButton"), l => l.Contains("ConnectionCenterButton @1860,"));

            // The page's own script opens it too; a tap on the backdrop closes it.
            app.Send("js window.external.notify('UnityMessage:ShowConnectionCenter')");
            Opened(app, 4);
            Close(app, "DialogManager/BackgroundImage");
        }

        [Fact]
        public void ARowConnectsItsHubAndDisconnectsItAndNoMoreThanThreeConnect()
        {
            OpenCenter(app, 4);
            Connect(app, "Sim Hub 3");
            Assert.Contains(app.Screen("ConnectionCenterButton"), l => l.Contains("sprite=connectionCenterbuttonConnectedIcon"));
            List<string> list = app.Screen("HubDialogPanel(Clone)");
            // The connected hub is listed first, and a spacer line appears in the list.
            Assert.Equal("Sim Hub 3", Rows(list)[0].Name);
            Assert.Contains(list, l => l.Contains("DetectedSpacer"));

            Connect(app, "Sim Hub");
            Connect(app, "Sim Hub 2");
            // A fourth hub while three are connected: after two seconds its row shows neither the
            // connected frame nor FeatherFrame.
            app.Click(Row(app, "Sim Hub 4"));
            Thread.Sleep(2000);
            Assert.DoesNotContain(app.Screen(Row(app, "Sim Hub 4")), l => l.Contains("sprite=connectionHubDialogConnectedFrame") || l.Contains("FeatherFrame"));

            // The output count before the disconnects, so only lines written after it are
            // searched.
            int mark = app.Output.Count;
            foreach (string hub in new[] { "Sim Hub", "Sim Hub 2", "Sim Hub 3" })
            {
                Disconnect(app, hub);
            }
            // The not-connected call may already be in the output written during the disconnects;
            // WaitFor is used only if none of those lines has it.
            if (!app.Output.Skip(mark).Any(l => l.Contains("window.setConnectedState('false')"))) app.WaitFor("window.setConnectedState('false')");
            Assert.Contains(app.Screen("ConnectionCenterButton"), l => l.Contains("sprite=connectionCenterbuttonNotConnectedIcon"));
            Close(app, "Header/CloseButton");
        }

        [Fact]
        public void AConnectedHubsPanelFollowsItsSensorsPortsButtonAndBattery()
        {
            OpenCenter(app, 4);
            Connect(app, "Sim Hub 4");
            string panel = "ConnectedHubPanel(Clone)";
            Assert.Contains(app.Screen(panel), l => l.Contains("PortOneImageView") && l.Contains("sprite=icn_small_motor"));
            // Hub commands change the simulated hub 4; each ScreenUntil waits for the panel to
            // show the sensor's image and value.
            app.Do("hub 4 distance 5", "[Start] hub 4");
            ScreenUntil(app, panel, l => l.Any(s => s.Contains("PortTwoImageView") && s.Contains("icn_small_distance")) && l.Any(s => s.Contains("PortTwoValueLabel") && s.Contains("text=\"5\"")));
            app.Do("hub 4 plug 2 tilt", "[Start] hub 4");
            app.Do("hub 4 tilt forward", "[Start] hub 4");
            // A tilt sensor plugged into port 2 and tilted forward shows the tilt-down image and
            // the label "9".
            ScreenUntil(app, panel, l => l.Any(s => s.Contains("PortTwoImageView") && s.Contains("icn_small_tilt_down")) && l.Any(s => s.Contains("PortTwoValueLabel") && s.Contains("text=\"9\"")));
            app.Do("hub 4 unplug 1", "[Start] hub 4");
            // Port one's image line is then listed without any sprite.
            ScreenUntil(app, panel, l => l.Any(s => s.Contains("PortOneImageView") && !s.Contains("sprite=")));

            string row = Row(app, "Sim Hub 4");
            app.Do("hub 4 button down", "[Start] hub 4");
            // The hub's button held down highlights its row.
            ScreenUntil(app, row, l => l.Any(s => s.Contains("sprite=connectionHubDialogHighligthedFrame")));
            app.Do("hub 4 button up", "[Start] hub 4");
            app.Do("hub 4 battery 5", "[Start] hub 4");
            // A battery of 5 shows the Battery0 image.
            ScreenUntil(app, row, l => l.Any(s => s.Contains("BatteryLevelImage") && s.Contains("sprite=Battery0")));

            // Puts hub 4 back as the shared fixture had it: disconnected, a motor in port 1, a
            // motion sensor in port 2 and a full battery.
            Disconnect(app, "Sim Hub 4");
            ScreenUntil(app, "PanelContainer", l => !l.Any(s => s.Contains(panel)));
            app.Do("hub 4 plug 1 motor", "[Start] hub 4");
            app.Do("hub 4 plug 2 motion", "[Start] hub 4");
            app.Do("hub 4 battery 100", "[Start] hub 4");
            Close(app, "Header/CloseButton");
        }
    }

    /// <summary>The jobs that need the app started with other settings.</summary>
    [Collection("SdkHost")]
    public class HubAppSettingsTests
    {
        [Fact]
        public void AHubUnderItsFactoryNameIsRenamedThroughTheSdkAndKeepsItsName()
        {
            // The hub starts under its factory name, and connecting it opens the rename dialog.
            using (var app = HubAppTests.Start("SIMULATED_HUB_FACTORY_NAME=1"))
            {
                HubAppTests.OpenProject(app);
                HubAppTests.OpenCenter(app, 1);
                HubAppTests.Connect(app, "LPF2 Smart Hub 2 I/O");
                HubAppTests.ScreenUntil(app, "NewSmartHubRenameDialog(Clone)", l => l.Any(s => s.Contains("text=\"Rename hub\"")));
                app.Click("AcceptButton");
                app.Do("type Rover", "[Start] typed: ");
                // The app logs "Hub renamed" once the new name has gone through the SDK.
                app.WaitFor("Hub renamed");
                // Reconnecting under the new name must not bring the rename dialog back.
                HubAppTests.Disconnect(app, "Rover");
                HubAppTests.Connect(app, "Rover");
                Assert.DoesNotContain(app.Screen("DialogManager"), l => l.Contains("NewSmartHubRenameDialog"));

                // A long press edits the name again; an empty one leaves the name it had.
                app.Do("press " + HubAppTests.Row(app, "Rover"), "[Start] pressed: ");
                // Typing nothing, with only the trailing space after "type", enters an empty name.
                app.Do("type ", "[Start] typed: ");
                Thread.Sleep(1000);
                // The only row still shows the name it had.
                Assert.Equal("Rover", HubAppTests.Rows(app.Screen("HubDialogPanel(Clone)")).Single().Name);
            }
        }

        [Fact]
        public void WithoutABluetoothLERadioTheCenterShowsTheMessageInsteadOfTheList()
        {
            using (var app = HubAppTests.Start("SIMULATED_BLUETOOTH=none"))
            {
                // With no Bluetooth radio, startup passes the licence screen, the onboarding and
                // an unsupported-system screen before the lobby.
                app.WaitFor("Setting Screen to ScreenEULA");
                app.Click("StartupButton(Clone)");
                app.Click("OnboardingClose");
                app.WaitFor("Setting Screen to ScreenWindowsDesktopUnsupported");
                app.Click("StartupButton(Clone)");
                app.WaitForState("mode=Lobby startup=done lobby=loaded");
                app.Click("NewProject");
                app.WaitForState("mode=Programming");
                app.Click("OpenConnectionCenterButton");
                // The center's button brings up an error dialog instead of the center.
                List<string> dialogs = HubAppTests.ScreenUntil(app, "DialogManager", l => l.Any(s => s.Contains("GenericErrorDialog")));
                Assert.Contains(dialogs, l => l.Contains("text=\"No Bluetooth adapter that this app can use was found.\""));
                Assert.DoesNotContain(dialogs, l => l.Contains("ConnectionCenter(Clone)"));
            }
        }

        /// <summary>Starts the app on an older system (connections go through pairing) and taps the hub's row.</summary>
        static AppRun ConnectOnAnOlderSystem(string pairing)
        {
            // The API contract version setting makes the app take the pairing path, and the
            // pairing setting picks how the simulated hub behaves.
            AppRun app = HubAppTests.Start("WINDOWS_API_CONTRACT_VERSION=3", "SIMULATED_HUB_PAIRING=" + pairing);
            HubAppTests.OpenProject(app);
            HubAppTests.OpenCenter(app, 1);
            // Only the row is tapped; each test then waits for the flow its pairing setting leads
            // to.
            app.Click(HubAppTests.Row(app, "Sim Hub"));
            return app;
        }

        [Fact]
        public void OnAnOlderSystemAStalePairingFailsAndIsUnpairedWhenTheUserApproves()
        {
            using (var app = ConnectOnAnOlderSystem("stale"))
            {
                // The hub's state goes to Normal and then to FailedConnect before the depair
                // button is offered.
                app.WaitFor("state of Sim Hub to Normal");
                app.WaitFor("state of Sim Hub to FailedConnect");
                List<string> flow = HubAppTests.ScreenUntil(app, "UWPConnectionFlow(Clone)", l => l.Any(s => s.Contains("DepairButton")));
                Assert.Contains(flow, l => l.Contains("Hub2Image") && l.Contains("sprite=ConnectDialogHubIcon2"));
                // Approving unpairs the hub and it then connects; the flow ends with no sprite
                // left in its listing.
                app.Click("DepairButton");
                app.WaitFor("window.setConnectedState('true')");
                flow = HubAppTests.ScreenUntil(app, "UWPConnectionFlow(Clone)", l => !l.Any(s => s.Contains("sprite=")));
                Assert.DoesNotContain(flow, l => l.Contains("DepairButton"));
            }
        }

        [Fact]
        public void OnAnOlderSystemAHubThatStaysAwayAfterPairingIsConnectedByItsButton()
        {
            using (var app = ConnectOnAnOlderSystem("button"))
            {
                HubAppTests.ScreenUntil(app, "UWPConnectionFlow(Clone)", l => l.Any(s => s.Contains("Hub2Image") && s.Contains("sprite=")));
                // The hub stays away after pairing, so the flow asks for its button and shows the
                // hand image.
                app.WaitFor("state of Sim Hub to PressButton");
                HubAppTests.ScreenUntil(app, "UWPConnectionFlow(Clone)", l => l.Any(s => s.Contains("HandImage") && s.Contains("sprite=ConnectDialogBroadcastHand")));
                // Pressing the simulated hub's button completes the connection.
                app.Do("hub button down", "[Start] hub ");
                app.WaitFor("window.setConnectedState('true')");
                HubAppTests.ScreenUntil(app, "UWPConnectionFlow(Clone)", l => !l.Any(s => s.Contains("sprite=")));
            }
        }
    }
}
