/*
 * Builds block programs on the canvas, runs them, and checks the results against two simulated
 * hubs, the display pane, the log and the local network. ProgramApp starts one app with two
 * simulated hubs, opens a new project, connects both hubs and closes their panel. Its helpers drag
 * palette blocks into strips, read the canvas back as one "[Start] strip" line per strip, poll the
 * screen for a text, and clear the canvas. RunTests share that app, and each test's constructor
 * clears the canvas first so no strip from one test runs in the next. RunRuleTests call two model
 * classes directly, with no app.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

namespace Tests
{
    /// <summary>One started app with a new project open, shared by the tests of running programs.</summary>
    public sealed class ProgramApp : IDisposable
    {
        /// <summary>
        /// The field initializer runs before the constructor body, so the app, started with
        /// SIMULATED_HUBS=2, already exists when the body drives it into a new project.
        /// </summary>
        public readonly AppRun App = HubAppTests.Start("SIMULATED_HUBS=2");

        public ProgramApp()
        {
            App.ReachLobby();
            App.Click("NewProject");
            App.WaitForState("mode=Programming");
            // Opens the hub center for two hubs and connects both simulated hubs by name before
            // the panel is closed.
            HubAppTests.OpenCenter(App, 2);
            HubAppTests.Connect(App, "Sim Hub");
            HubAppTests.Connect(App, "Sim Hub 2");
            App.Click("Header/CloseButton");
        }

        /// <summary>What the simulated hub was last told.</summary>
        public string Told(int hub = 1) => App.Do("hub " + hub + " told", "[Start] hub ");

        /// <summary>Builds a strip from the palette at height y, each block snapped right of the one before.</summary>
        public void Strip(int y, params string[] blocks)
        {
            // Blocks are dropped at x = 400, 600, 800 and so on, all at the same y; for Start,
            // Display, DisplayAdd the drops are at 400, 600 and 800.
            for (int i = 0; i < blocks.Length; i++)
            {
                // Each block a block's width (200) right of the one before, so that it snaps there.
                App.Do("drag " + blocks[i] + " to " + (400 + 200 * i) + "," + y, "[Start] dragged: ");
                // A pause after each drop lets the block snap before the next one is dragged
                // against it.
                Thread.Sleep(600);
            }
        }

        /// <summary>Deletes every strip, dropping its blocks on the palette.</summary>
        public void Clear()
        {
            // Each pass drags the first strip's first block to the palette and reads the canvas
            // again; more than ten passes throw, naming what is left.
            int tries = 0;
            for (string program = Program(); program.Length > 0; program = Program())
            {
                if (++tries > 10) throw new InvalidOperationException("the canvas keeps " + program);
                // A strip line starts "[Start] strip Name(", so splitting on space, '(' and
                // newline puts the first block's name at index 2. For example, "[Start] strip
                // Start(running)" gives Start, and the object dragged is then "Start IBV".
                App.Do("drag \"" + program.Split(' ', '(', '\n')[2] + " IBV\" to PalettePanel(Clone)", "[Start] dragged: ");
                Thread.Sleep(600);
            }
        }

        /// <summary>
        /// Only strip lines are kept, so an empty canvas gives an empty string.
        /// </summary>
        public string Program() => string.Join("\n", App.Screen("ProgrammingCanvas").Where(l => l.StartsWith("[Start] strip")));

        /// <summary>
        /// An empty address is passed on to Screen unchanged.
        /// </summary>
        public string Shown(string address) => string.Join("\n", App.Screen(address));

        /// <summary>Asks for the screen under the object until it shows <paramref name="text"/>.</summary>
        public string WaitForShown(string address, string text)
        {
            // Reads up to 60 times, 100 ms apart, about six seconds. The canvas is read through
            // Program, so only strip lines are searched, and the matching text is returned for
            // further checks.
            for (int i = 0; i < 60; i++)
            {
                string shown = address == "ProgrammingCanvas" ? Program() : Shown(address);
                if (shown.Contains(text)) return shown;
                Thread.Sleep(100);
            }
            throw new TimeoutException(address + " never showed " + text);
        }

        public void Dispose() => App.Dispose();
    }

    [Collection("SdkHost")]
    public class RunTests : IClassFixture<ProgramApp>
    {
        readonly ProgramApp run;
        readonly AppRun app;

        public RunTests(ProgramApp run)
        {
            this.run = run;
            app = run.App;
            // xUnit builds a new RunTests for every test, so this clear gives each test an empty
            // canvas.
            run.Clear();
        }

        [Fact]
        public void ATapOnTheStartBlockRunsItsStripBlockByBlockAndReportsTheEnd()
        {
            run.Strip(600, "Start", "Display", "DisplayAdd");
            var clock = Stopwatch.StartNew();
            app.Click("\"Start IBV\"");
            // The start block is marked as running as soon as it is tapped.
            Assert.Contains("Start(running)", run.Program());
            run.WaitForShown("ProgrammingCanvas", "Display(TextInput=123 running)");
            app.WaitFor("[Start] program stopped");
            // Each block takes at least 300 ms before the next one runs.
            Assert.InRange(clock.ElapsedMilliseconds, 900, 5000);
            Assert.DoesNotContain("running", run.Program());
            // Display shows 123 and DisplayAdd adds one to it, leaving 124.
            Assert.Contains("text=\"124\"", run.Shown("DisplayPane"));
        }
    
        [Fact]
        public void TheDisplayShowsTextPictureAndSizeAsTheBlocksSetThem()
        {
            // After the run, the pane holds the label, the picture at its small size, and the
            // enlarge button.
            run.Strip(600, "Start", "Display", "DisplayBackground", "DisplayResize");
            app.Click("\"Start IBV\"");
            app.WaitFor("[Start] program stopped");
            string pane = run.Shown("DisplayPane");
            Assert.Contains("DisplayLabel", pane);
            Assert.Contains("text=\"123\"", pane);
            Assert.Matches(@"DisplayPicture\S* @960,570 431x266 sprite=1\n", pane);
            // DisplaySmaller keeps the small pane, with the button that enlarges it.
            Assert.Contains("DisplayResizeButton @1160,688 40x40 sprite=DisplayLarger", pane);
            app.Click("DisplayResizeButton");
            // The resize button grows the pane to 882x551 around the same centre and turns itself
            // into the shrink button.
            run.WaitForShown("DisplayPane", "DisplayPane @960,570 882x551");
            Assert.Contains("sprite=DisplaySmaller", run.Shown("DisplayResizeButton"));
        }

        [Fact]
        public void ABuiltInOrRecordedSoundPlaysItsLengthBeforeTheStripGoesOn()
        {
            run.Strip(600, "Start", "PlaySound", "Display");
            app.Click("\"Start IBV\"");
            // The empty address searches the whole screen for the one-shot audio object; the
            // built-in sound must hold the strip 300 to 3000 ms before Display runs.
            Assert.Contains("\"One shot audio\" playing=1", run.WaitForShown("", "One shot audio"));
            var clock = Stopwatch.StartNew();
            run.WaitForShown("ProgrammingCanvas", "Display(TextInput=123 running)");
            Assert.InRange(clock.ElapsedMilliseconds, 300, 3000);
            app.WaitFor("[Start] program stopped");
            // Once the program stops, the audio object is gone.
            Assert.DoesNotContain("One shot audio", run.Shown(""));

            // A sound the user records (six seconds) becomes the block's sound, and plays as long.
            app.Click("\"NumberInput PBV\"");
            app.Click("AddUserSoundButton");
            app.Click("AudioRecordingDialog(Clone)/Record");
            Thread.Sleep(6500);
            // A click on the dialog background closes the recording dialog, and the block's input
            // becomes A.
            app.Click("DialogManager/BackgroundImage");
            run.WaitForShown("ProgrammingCanvas", "PlaySound(NumberInput=A)");
            app.Click("\"Start IBV\"");
            // The recorded clip plays, and Display must wait 5 to 8 seconds for the six-second
            // sound.
            Assert.Contains("\"One shot audio\" playing=UserClip_00", run.WaitForShown("", "One shot audio"));
            clock.Restart();
            run.WaitForShown("ProgrammingCanvas", "Display(TextInput=123 running)");
            Assert.InRange(clock.ElapsedMilliseconds, 5000, 8000);
            app.WaitFor("[Start] program stopped");
        }

        [Fact]
        public void AWaitForATimeHoldsTheStripThatLong()
        {
            run.Strip(600, "Start", "WaitFor", "Display");
            var clock = Stopwatch.StartNew();
            app.Click("\"Start IBV\"");
            // The WaitFor block must be seen running before Display runs.
            run.WaitForShown("ProgrammingCanvas", "WaitFor(NumberInput=1 running)");
            run.WaitForShown("ProgrammingCanvas", "Display(TextInput=123 running)");
            // One second, after the start block's 300 ms.
            Assert.InRange(clock.ElapsedMilliseconds, 1300, 4000);
            app.WaitFor("[Start] program stopped");
        }

        [Fact]
        public void AKeyPressOrABluetoothKeyboardsCharacterStartsTheKeysStrip()
        {
            run.Strip(600, "StartOnKeyPress", "WaitFor");
            // A key other than the block's, b, must not start the strip; A does, and so does A
            // sent from a Bluetooth keyboard.
            app.Do("key b", "[Start] key: ");
            Thread.Sleep(500);
            Assert.DoesNotContain("running", run.Program());
            app.Do("key A", "[Start] key: ");
            run.WaitForShown("ProgrammingCanvas", "StartOnKeyPress(key=A running)");
            app.WaitFor("[Start] program stopped");
            app.Do("btkey A", "[Start] btkey: ");
            run.WaitForShown("ProgrammingCanvas", "StartOnKeyPress(key=A running)");
            app.WaitFor("[Start] program stopped");
        }

        [Fact]
        public void AMessageStartsItsStripHereAndGoesOutOnTheLanWhereAnotherAppsMessageStartsItToo()
        {
            // The message strip sits above the sending strip; its DisplayAdd counts how often the
            // message arrives, giving 1, 2 and then 3.
            run.Strip(400, "StartOnMessage", "DisplayAdd");
            run.Strip(750, "Start", "SendMessage");
            using (var lan = new UdpClient())
            {
                // ReuseAddress lets this socket bind the message port even if another socket on
                // the machine already uses it; Receive waits at most 10 seconds and then throws.
                lan.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                lan.Client.Bind(new IPEndPoint(IPAddress.Any, 61557));
                lan.Client.ReceiveTimeout = 10000;
                app.Click("\"Start IBV\"");
                var from = new IPEndPoint(IPAddress.Any, 0);
                // The datagram the app sends must contain the message name abc; its bytes are kept
                // so they can be sent back later.
                byte[] sent = lan.Receive(ref from);
                Assert.Contains("abc", Encoding.UTF8.GetString(sent));
                run.WaitForShown("DisplayPane", "text=\"1\"");
                app.WaitFor("[Start] program stopped");
                // Another machine's app with this project sends the message again.
                Thread.Sleep(1500);
                // Broadcasting the same bytes to the loopback broadcast address plays the part of
                // another machine's app; each copy received runs the message strip once more.
                lan.EnableBroadcast = true;
                lan.Send(sent, sent.Length, new IPEndPoint(IPAddress.Parse("127.255.255.255"), 61557));
                run.WaitForShown("DisplayPane", "text=\"2\"");
                app.WaitFor("[Start] program stopped");
                // Sent twice at once, it is not lost.
                lan.Send(sent, sent.Length, new IPEndPoint(IPAddress.Parse("127.255.255.255"), 61557));
                lan.Send(sent, sent.Length, new IPEndPoint(IPAddress.Parse("127.255.255.255"), 61557));
                // After the pair of sends, the display must reach 3.
                run.WaitForShown("DisplayPane", "text=\"3\"");
            }
            app.WaitFor("[Start] program stopped");
        }

        [Fact]
        public void TheStopButtonPulsesWhileAStripRunsAndStopsIt()
        {
            // Two one-second waits keep the strip running long enough for it to be stopped.
            run.Strip(600, "Start", "WaitFor", "WaitFor", "Display");
            app.Click("\"Start IBV\"");
            // While the strip runs, the stop button's highlight must appear and, at some point,
            // show at 80x80.
            Assert.Contains("sprite=stopbutton_highlight", run.WaitForShown("StopExecutionButton", "StopHighlight"));
            run.WaitForShown("StopExecutionButton", "StopHighlight @1870,944 80x80 sprite=stopbutton_highlight");
            app.Click("StopExecutionButton");
            app.WaitFor("[Start] program stopped");
            Assert.DoesNotContain("running", run.Program());
            Assert.DoesNotContain("sprite=stopbutton_highlight", run.Shown("StopExecutionButton"));
            // Even 1.5 s later, Display must still not have run.
            Thread.Sleep(1500);
            Assert.DoesNotContain("Display(TextInput=123 running)", run.Program());

            // Dragging a running block away stops it and the blocks after it.
            app.Click("\"Start IBV\"");
            run.WaitForShown("ProgrammingCanvas", "WaitFor(NumberInput=1 running)");
            // Output lines from before the drag are skipped, so only a stop reported after the
            // drag counts; WaitFor is called only if no such line is there yet.
            int mark = app.Output.Count;
            app.Do("drag \"WaitFor IBV\" by 0,-250", "[Start] dragged: ");
            if (!app.Output.Skip(mark).Any(l => l.Contains("[Start] program stopped"))) app.WaitFor("[Start] program stopped");
            // The 2.5 s pause covers the time the removed waits would have taken.
            Thread.Sleep(2500);
            Assert.DoesNotContain("running", run.Program());
        }
    
        /// <summary>Runs the strip (a start block and one more before the "on for" second) and returns
        /// the motor's power while it runs, checking that it brakes when the strip ends (and, where given,
        /// the value the connected hub's panel shows for the motor while it runs).</summary>
        int MotorPowerWhileRunning(string block, string panelValue = null)
        {
            // Clears first so that each call builds its own strip.
            run.Clear();
            run.Strip(600, "Start", block, "MotorOnFor");
            app.Click("\"Start IBV\"");
            run.WaitForShown("ProgrammingCanvas", "MotorOnFor(NumberInput=1 running)");
            // The hub's state is read while MotorOnFor runs, and again after the stop, when port 1
            // must be braking.
            string told = run.Told();
            // Where a value is given, some screen line for port one's value label must end with
            // that text.
            if (panelValue != null) Assert.Contains(app.Screen(), l => l.Contains("PortOneValueLabel") && l.EndsWith("text=\"" + panelValue + "\""));
            app.WaitFor("[Start] program stopped");
            Assert.Contains("port1=motor:brake", run.Told());
            // The signed power is parsed from the state read while running; for example,
            // "port1=motor:-80" gives -80. int.Parse throws if the pattern is absent.
            return int.Parse(System.Text.RegularExpressions.Regex.Match(told, @"port1=motor:(-?\d+)").Groups[1].Value);
        }

        [Fact]
        public void MotorBlocksSetThePowerAndDirectionOfTheHubsMotorAndOnForStopsIt()
        {
            // Before any run, the motor on port 1 is at 0.
            Assert.Contains("port1=motor:0 ", run.Told());
            // MotorPower must give a power of 80, either way round, while the panel shows 8.
            int power = MotorPowerWhileRunning("MotorPower", "8");
            Assert.Equal(80, Math.Abs(power));
            // The two direction blocks must give opposite powers. Arguments are evaluated left to
            // right, so MotorThisWay's strip runs first.
            Assert.Equal(-MotorPowerWhileRunning("MotorThisWay"), MotorPowerWhileRunning("MotorThatWay"));
            Assert.Equal(80, Math.Abs(MotorPowerWhileRunning("MotorThisWay")));
        }

        [Fact]
        public void TheLightTakesTheColourOfItsBlockAndGoesBackWhenTheProgramStops()
        {
            // The hub's state from before the run, from the light field on, is what it must return
            // to.
            string before = run.Told();
            run.Strip(600, "Start", "Light", "WaitFor");
            app.Click("\"Start IBV\"");
            run.WaitForShown("ProgrammingCanvas", "WaitFor(NumberInput=1 running)");
            // While the strip runs, the light shows index 1.
            Assert.Contains("light=index:1 ", run.Told());
            app.WaitFor("[Start] program stopped");
            // A short pause after the stop gives the light time to be reset before the comparison.
            Thread.Sleep(300);
            // Both strings are cut at the index found in the first one, so the light field and
            // everything after it must match.
            Assert.Equal(before.Substring(before.IndexOf("light")), run.Told().Substring(before.IndexOf("light")));
        }
    
        [Fact]
        public void AWaitForATiltADistanceOrASoundLevelHoldsTheStripUntilTheSensorChanges()
        {
            // Each row gives a sensor input, the command that plugs it into the hub, the change
            // that releases the wait, and the command that restores the sensor. "hub told" only
            // reads the hub, because the sound sensor needs no plug.
            foreach (var (sensor, plug, change, back) in new[] { ("TiltSensorNeutral", "hub plug 2 tilt", "hub tilt forward", "hub tilt neutral"),
                ("MotionSensor", "hub plug 2 motion", "hub distance 3", "hub distance 10"), ("SoundSensorInput", "hub told", "mic 0.5", "mic 0") })
            {
                run.Clear();
                app.Do(plug, "[Start] hub ");
                run.Strip(600, "Start", "WaitFor", "Display");
                // A parameter dropped on a block takes the place of its own.
                app.Do("drag " + sensor + " to 600,600", "[Start] dragged: ");
                run.WaitForShown("ProgrammingCanvas", "WaitFor(" + sensor + "=");
                app.Click("\"Start IBV\"");
                // Some block is running; 1.5 s later it must still be the WaitFor with the sensor,
                // and Display must not yet have run.
                run.WaitForShown("ProgrammingCanvas", "running)");
                Thread.Sleep(1500);
                Assert.Contains("WaitFor(" + sensor, run.WaitForShown("ProgrammingCanvas", "running)"));
                Assert.DoesNotContain("Display(TextInput=123 running)", run.Program());
                // The reply awaited starts with the command's first word; for example, "mic 0.5"
                // is answered by "[Start] mic".
                app.Do(change, "[Start] " + change.Split(' ')[0]);
                run.WaitForShown("ProgrammingCanvas", "Display(TextInput=123 running)");
                app.WaitFor("[Start] program stopped");
                // Each pass restores the sensor, so the next pass starts from its resting reading.
                app.Do(back, "[Start] " + back.Split(' ')[0]);
            }
            // A distance mode tapped while the strip waits counts from then on.
            run.Clear();
            run.Strip(600, "Start", "WaitFor", "Display");
            app.Do("drag MotionSensor to 600,600", "[Start] dragged: ");
            app.Click("\"Start IBV\"");
            // The distance parameter starts in DistanceSensorChange. Tapping it while the strip
            // waits switches it to DistanceSensorDefault, and a reading of 3 must then let Display
            // run.
            run.WaitForShown("ProgrammingCanvas", "mode=DistanceSensorChange running)");
            app.Click("\"MotionSensor PBV\"");
            run.WaitForShown("ProgrammingCanvas", "mode=DistanceSensorDefault");
            app.Do("hub distance 3", "[Start] hub");
            run.WaitForShown("ProgrammingCanvas", "Display(TextInput=123 running)");
            app.WaitFor("[Start] program stopped");
            app.Do("hub distance 10", "[Start] hub");
            // Distance 10 and the motion sensor on port 2 are restored.
            app.Do("hub plug 2 motion", "[Start] hub ");
        }

        [Fact]
        public void AnInputInAParameterIsReadWhenTheBlockRuns()
        {
            // Each input in turn, on the last block of the strip (a display block, or adding the display's value to it).
            foreach (var (setup, blocks, input, shown) in new[] {
                ("hub distance 6", "Display", "MotionSensor", "^6$"), ("hub plug 2 tilt;hub tilt forward", "Display", "TiltSensorNeutral", "^9$"),
                ("hub tilt neutral;hub plug 2 motion;hub distance 10", "Display", "SoundSensorInput", "^0$"),
                ("hub told", "Display", "RandomInput", "^[1-9]$"), ("hub told", "Display DisplayAdd", "DisplayInput", "^246$") })
            {
                run.Clear();
                // A setup holds hub commands separated by ';', and each is sent in turn.
                foreach (string hand in setup.Split(';')) app.Do(hand, "[Start] hub ");
                // "Start " plus the blocks, split on spaces, gives the strip; for example,
                // "Display DisplayAdd" gives Start, Display, DisplayAdd.
                string[] strip = ("Start " + blocks).Split(' ');
                run.Strip(600, strip);
                // The default parameter gives way to the one dropped on the block.
                app.Do("drag " + input + " to " + (300 + 200 * strip.Length) + ",600", "[Start] dragged: ");
                run.WaitForShown("ProgrammingCanvas", strip.Last() + "(" + input + "=");
                app.Click("\"Start IBV\"");
                app.WaitFor("[Start] program stopped");
                // Reads the text between the quotes on the display label's line.
                Func<string> label = () => System.Text.RegularExpressions.Regex.Match(run.Shown("DisplayLabel"), "text=\"([^\"]*)\"").Groups[1].Value;
                // Polls up to 20 times at 100 ms until the label matches the anchored pattern. The
                // patterns are 6 for the distance, 9 for forward tilt, 0 for silence, one digit
                // from 1 to 9 for random, and 246 when the display's own 123 is added to itself.
                for (int i = 0; i < 20 && !System.Text.RegularExpressions.Regex.IsMatch(label(), shown); i++) Thread.Sleep(100);
                Assert.Matches(shown, label());
            }
        }

        [Fact]
        public void ARepeatRunsItsInnerBlocksTheCountTimesForeverOrUntilItsSensorChanges()
        {
            // A tilt sensor on port 2 is needed later as the loop's sensor.
            app.Do("hub plug 2 tilt", "[Start] hub ");
            run.Strip(600, "Start", "Display", "Repeat");
            // Into the loop, right of its left bar, and after that block (lower, below the loop's top
            // bar); its count under its right bar, which has moved right by a block.
            app.Do("drag DisplayAdd to 920,600", "[Start] dragged: ");
            Thread.Sleep(600);
            app.Do("drag DisplayAdd to 1120,500", "[Start] dragged: ");
            Thread.Sleep(600);
            // The count is dropped under the loop's right bar, and the loop then lists it as
            // NumberInput PBV[2].
            app.Do("drag NumberInput to 1378,600", "[Start] dragged: ");
            run.WaitForShown("ProgrammingCanvas", "Repeat(NumberInput=");
            Assert.Contains("\"NumberInput PBV\"[2] @1312,445 ", run.Shown("\"Repeat IBV\""));
            // Tapping the count opens the number keyboard; three is pressed, and a tap away closes
            // the keyboard.
            app.Click("\"NumberInput PBV[2]\"");
            app.Click("KeyboardThree");
            app.Do("tap 1500,300", "[Start] tapped: ");
            Assert.Contains("Display(TextInput=123) > Repeat(NumberInput=3 { DisplayAdd(NumberInput=1 mode=DisplayAdd) > DisplayAdd(NumberInput=1 mode=DisplayAdd) })",
                run.WaitForShown("ProgrammingCanvas", "NumberInput=3"));
            app.Click("\"Start IBV\"");
            app.WaitFor("[Start] program stopped");
            // Three passes, each adding two.
            Assert.Contains("text=\"129\"", run.Shown("DisplayLabel"));

            // With its sensor, the loop runs until the tilt changes.
            app.Do("drag TiltSensorNeutral to 1378,600", "[Start] dragged: ");
            run.WaitForShown("ProgrammingCanvas", "Repeat(TiltSensorNeutral=");
            app.Click("\"Start IBV\"");
            // After 2.5 s the strip must still be running; tilting the hub forward must then end
            // it.
            Thread.Sleep(2500);
            Assert.Contains("running", run.Program());
            app.Do("hub tilt forward", "[Start] hub ");
            app.WaitFor("[Start] program stopped");
            app.Do("hub tilt neutral", "[Start] hub ");
            // The label's value above 123 must be between 8 and 40 once the tilt has ended the
            // loop.
            int passes = int.Parse(System.Text.RegularExpressions.Regex.Match(run.Shown("DisplayLabel"), "text=\"(\\d+)\"").Groups[1].Value) - 123;
            Assert.InRange(passes, 8, 40);

            // Without one, it runs until stopped.
            app.Do("drag \"TiltSensorNeutral PBV\" to PalettePanel(Clone)", "[Start] dragged: ");
            run.WaitForShown("ProgrammingCanvas", "Repeat({");
            app.Click("\"Start IBV\"");
            Thread.Sleep(2500);
            Assert.Contains("DisplayAdd(NumberInput=1 mode=DisplayAdd running)", run.WaitForShown("ProgrammingCanvas", "DisplayAdd(NumberInput=1 mode=DisplayAdd running)"));
            // The stop button ends the loop, and the motion sensor is plugged back into port 2.
            app.Click("StopExecutionButton");
            app.WaitFor("[Start] program stopped");
            app.Do("hub plug 2 motion", "[Start] hub ");
        }

        [Fact]
        public void ABlockAddressedToTheSecondHubReachesThatHubOnly()
        {
            string first = run.Told(1);
            run.Strip(600, "Start", "Light", "WaitFor");
            // Pressing the Light block shows its hub addressing; the addressing view is clicked,
            // up to six times, until the block's port reads Two.
            app.Do("press \"Light IBV\"", "[Start] pressed: ");
            for (int i = 0; i < 6 && !run.Program().Contains("port=Two"); i++)
            {
                app.Click("HardwareAddressingView(Clone)");
            }
            Assert.Contains("Light(NumberInput=1 port=Two", run.Program());
            app.Click("\"Start IBV\"");
            run.WaitForShown("ProgrammingCanvas", "WaitFor(NumberInput=1 running)");
            // Hub 2 must receive the light, while hub 1's state must stay unchanged.
            Assert.Contains("light=index:1 ", run.Told(2));
            Assert.Equal(first, run.Told(1));
            app.WaitFor("[Start] program stopped");
        }
    }

    /// <summary>The interpreter's rules where they can break.</summary>
    public class RunRuleTests
    {
        [Theory]
        [InlineData("DistanceSensorCloser", 4, 5, true)]
        [InlineData("DistanceSensorCloser", 5, 5, false)]
        [InlineData("DistanceSensorFurther", 6, 5, true)]
        [InlineData("DistanceSensorFurther", 4, 5, false)]
        [InlineData("DistanceSensorChange", 4, 5, true)]
        [InlineData("DistanceSensorChange", 5, 5, false)]
        [InlineData("DistanceSensorDefault", 1, 5, false)]
        public void ADistanceModeComparesTheReadingWithTheOneAtTheStart(string mode, int reading, int atStart, bool holds)
        {
            // Each row gives a mode, the reading, the reading at the start, and whether the wait
            // is over. Closer holds only when the reading is below the start, 4 against 5; further
            // holds only when it is above, 6; change holds whenever the two differ; and the
            // default mode does not hold in its row.
            Assert.Equal(holds, Model.WaitForController.ValidateDistanceSensorMode(mode, reading, atStart));
        }

        [Fact]
        public void TheSoundLevelIsTheTruncatedMeanOfTheLastTwoPeaks()
        {
            Model.IMicrophoneModel model = new Model.MicrophoneModel();
            // A new model reports level 0 before any samples.
            Assert.Equal(0, model.CalculateVolume());
            // A peak of 0.5 is -6 dB, level 9; silence is level 0.
            model.CalculateVolumeFromSamples(new[] { -0.5f, 0.5f });
            model.CalculateVolumeFromSamples(new[] { 0f, 0f });
            // The last two peaks give levels 9 and 0, and their mean of 4.5 truncates to 4. Two
            // more peaks of 0.5 then give (9 + 9) / 2 = 9.
            Assert.Equal(4, model.CalculateVolume());
            model.CalculateVolumeFromSamples(new[] { 0.5f });
            model.CalculateVolumeFromSamples(new[] { 0.5f });
            Assert.Equal(9, model.CalculateVolume());
        }
    }
}
