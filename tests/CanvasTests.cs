/*
 * Tests that drive a running app through AppRun's standard-input commands and check the canvas
 * through its screen listings. A single CanvasApp fixture starts the app and reaches the lobby,
 * and most tests then call NewProject, so each one works in a fresh project of its own. The
 * helpers Home, Projects and Open move between lobby and project by polling "state" lines. Program
 * reduces the canvas listing to its strip, loose and comment lines, and Where reads an object's
 * centre and size. Most asserts compare those lines, often sorted ordinally so that the order of
 * the listing doesn't matter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace Tests
{
    /// <summary>One started app in its lobby; each canvas test opens a new project of its own.</summary>
    public sealed class CanvasApp : IDisposable
    {
        /// <summary>
        /// Starting the app here means xUnit's class fixture starts it once, and every test in
        /// CanvasTests shares this process and its temporary home folder.
        /// </summary>
        public readonly AppRun App = new AppRun();

        /// <summary>
        /// Blocks until the lobby state line appears; a TimeoutException from WaitFor fails the
        /// fixture, and with it every test in the class.
        /// </summary>
        public CanvasApp() { App.ReachLobby(); }

        /// <summary>
        /// Kills the app and its LocalServices children, and deletes the home folder, which AppRun
        /// created because no home was passed.
        /// </summary>
        public void Dispose() => App.Dispose();
    }

    /// <summary>
    /// Classes in the same xUnit collection never run in parallel with each other, so these tests
    /// don't overlap with others marked "SdkHost".
    /// </summary>
    [Collection("SdkHost")]
    public class CanvasTests : IClassFixture<CanvasApp>
    {
        readonly AppRun app;

        public CanvasTests(CanvasApp canvas) { app = canvas.App; }

        /// <summary>Goes back to the lobby (saving the open project) and opens a new project; returns its name.</summary>
        string NewProject()
        {
            // Starts from the lobby so the project list taken next is the one before the new
            // project exists.
            Home();
            // The palette back at its start.
            app.Do("drag PalettePanel(Clone) by 800,0", "[Start] dragged: ");
            string[] before = Projects();
            app.Click("NewProject");
            app.WaitForState("mode=Programming");
            // The new project's name is only readable from the lobby list; Single throws if no
            // name, or more than one name, appeared.
            Home();
            string name = Projects().Except(before).Single();
            // Reopening lands the test in the programming view of exactly that project.
            Open(name);
            return name;
        }

        void Home()
        {
            // Any state line matches "mode="; the home button is clicked only when the app is in
            // programming mode.
            if (app.WaitForState("mode=").Contains("mode=Programming")) app.Click("HomeTopbarGroup");
            app.WaitForState("mode=Lobby startup=done lobby=loaded");
        }

        /// <summary>
        /// Takes everything after "projects=" up to the end of the state line and splits on '|',
        /// e.g. "projects=A|B" gives A and B; with no text after it, the array holds one empty
        /// string.
        /// </summary>
        string[] Projects() => Regex.Match(app.WaitForState("lobby=loaded"), "projects=(.*)$").Groups[1].Value.Split('|');

        /// <summary>Clicks the lobby's project of that name.</summary>
        void Open(string name)
        {
            string project = null;
            // The listing names each LobbyProject(Clone) container before its title lines, so the
            // last container seen when the matching TitleText arrives is the one holding that
            // title.
            foreach (string line in app.Screen("Lobby"))
            {
                Match m = Regex.Match(line, @"screen\s+(LobbyProject\(Clone\)(\[\d+\])?) ");
                if (m.Success) project = m.Groups[1].Value;
                if (line.Contains("TitleText") && line.EndsWith("text=\"" + name + "\"")) break;
            }
            app.Click(project);
            app.WaitForState("mode=Programming");
            // Gives the opened canvas half a second before the test's next listing.
            Thread.Sleep(500);
        }

        void Drag(string what, string to)
        {
            app.Do("drag " + what + " " + to, "[Start] dragged: ");
            // Pauses so the listing read next reflects the drop.
            Thread.Sleep(500);
        }

        /// <summary>
        /// Substring(8) removes the "[Start] " prefix, so "[Start] strip MotorOff" becomes "strip
        /// MotorOff".
        /// </summary>
        List<string> Program() => app.Screen("ProgrammingCanvas").Where(l => Regex.IsMatch(l, @"^\[Start\] (strip|loose|comment) ")).Select(l => l.Substring(8)).ToList();

        /// <summary>The centre and size of an object on screen.</summary>
        int[] Where(string address)
        {
            // Reads the first listing line's "@x,y wxh", e.g. "@600,600 200x200" gives 600, 600,
            // 200, 200; the centre may be negative.
            Match m = Regex.Match(app.Screen(address)[0], @"@(-?\d+),(-?\d+) (\d+)x(\d+)");
            return Enumerable.Range(1, 4).Select(i => int.Parse(m.Groups[i].Value)).ToArray();
        }

        bool Shown(string address)
        {
            // Screen throws InvalidOperationException when the app answers "failed:", which counts
            // as not shown; a timeout still propagates.
            try { return app.Screen(address).Count > 0; }
            catch (InvalidOperationException) { return false; }
        }

        [Fact]
        public void EachPaletteEntryMakesItsBlock()
        {
            string[] instructions = { "MotorPower", "MotorOnFor", "MotorOff", "MotorThisWay", "MotorThatWay", "Light", "PlaySound", "DisplayBackground", "Display",
                "DisplayAdd", "DisplayResize", "Start", "StartOnKeyPress", "StartOnMessage", "SendMessage", "WaitFor", "Repeat" };
            string[] parameters = { "TiltSensorNeutral", "MotionSensor", "SoundSensorInput", "NumberInput", "TextInput", "DisplayInput", "RandomInput" };
            // 17 instructions and 7 parameters give 24 entries, split into two projects of twelve.
            string[] entries = instructions.Concat(parameters).ToArray();
            // Twelve blocks a project, far enough apart not to snap.
            for (int half = 0; half < 2; half++)
            {
                NewProject();
                // The first pass takes entries 0 to 11, the second 12 to 23; TextInput is entry
                // 21, so the palette is dragged only in the second pass and stays dragged for the
                // two entries after it.
                string[] made = entries.Skip(12 * half).Take(12).ToArray();
                for (int i = 0; i < made.Length; i++)
                {
                    // The entries past the screen's right edge are reached by dragging the palette.
                    if (made[i] == "TextInput") app.Do("drag PalettePanel(Clone) by -800,0", "[Start] dragged: ");
                    // Columns sit at x 200, 700, 1200 and 1700, and rows at y 950, 600 and 250;
                    // e.g. i=5 drops at 700,600.
                    app.Do("drag PaletteContent/" + made[i] + " to " + (200 + 500 * (i % 4)) + "," + (950 - 350 * (i / 4)), "[Start] dragged: ");
                }
                Thread.Sleep(500);
                List<string> program = Program();
                foreach (string instruction in made.Intersect(instructions))
                    Assert.Single(program, l => Regex.IsMatch(l, "^strip " + instruction + @"(\(|$)"));
                foreach (string parameter in made.Intersect(parameters))
                    Assert.Single(program, l => l.StartsWith("loose " + parameter + "="));
                // Equal counts mean no block snapped onto another and nothing else was made.
                Assert.Equal(made.Length, program.Count);
            }
        }

        [Fact]
        public void BlocksSnapRightInsideALoopAndParametersBelowWhereTheRulesLetThemAndTheGhostShowsMeanwhile()
        {
            NewProject();
            Drag("MotorPower", "to 600,600");
            // The quotes keep the address with its space as one argument of the screen command.
            int[] block = Where("\"MotorPower IBV\"");
            // A block hangs left of the pointer: dropped a block's width right of another's centre, its left side overlaps that one's right half.
            Drag("Light", "to " + (block[0] + block[2]) + "," + block[1]);
            Drag("Repeat", "to 400,950");
            // The ghost shows where the block would go while it is held over the loop's inside.
            app.Do("down PaletteContent/MotorOff", "[Start] down: ");
            app.Do("move 500,900", "[Start] moved: ");
            Assert.Contains(app.Screen("GhostContainer"), l => l.Contains("\"Ghost: MotorOff IBV\"") && l.Contains(" sprite="));
            app.Do("up", "[Start] up: ");
            Thread.Sleep(500);
            Assert.DoesNotContain(app.Screen("GhostContainer"), l => l.Contains(" sprite="));
            Drag("WaitFor", "to 1000,950");
            Drag("MotionSensor", "to 1100,750");
            // A motor-that-way block takes no parameter: the tilt sensor dropped on it stays loose.
            Drag("MotorThatWay", "to 1500,500");
            Drag("TiltSensorNeutral", "to 1500,500");
            // Light joined MotorPower's strip, MotorOff went inside Repeat, MotionSensor became
            // WaitFor's parameter, and the tilt sensor stayed loose.
            Assert.Equal(new[] { "loose TiltSensorNeutral= mode=TiltSensorChange", "strip MotorPower(NumberInput=8) > Light(NumberInput=1)", "strip MotorThatWay(mode=MotorClockwise)",
                "strip Repeat({ MotorOff })", "strip WaitFor(MotionSensor=0 mode=DistanceSensorChange)" }, Program().OrderBy(l => l, StringComparer.Ordinal));
        }

        [Fact]
        public void ABlockDraggedOutOfAStripTakesTheBlocksAfterItAlong()
        {
            NewProject();
            Drag("MotorPower", "to 600,600");
            Drag("Light", "to 800,600");
            Drag("MotorOff", "to 1000,600");
            Assert.Equal(new[] { "strip MotorPower(NumberInput=8) > Light(NumberInput=1) > MotorOff" }, Program());
            // Moving Light 350 down splits the strip: Light takes MotorOff with it and MotorPower
            // stays behind alone.
            Drag("\"Light IBV\"", "by 0,350");
            Assert.Equal(new[] { "strip Light(NumberInput=1) > MotorOff", "strip MotorPower(NumberInput=8)" }, Program().OrderBy(l => l, StringComparer.Ordinal));
        }

        [Fact]
        public void ABlockDroppedOnThePaletteIsGoneFromCanvasAndProject()
        {
            string name = NewProject();
            Drag("MotorPower", "to 600,600");
            Drag("Light", "to 800,600");
            Drag("\"Light IBV\"", "to PalettePanel(Clone)");
            Assert.Equal(new[] { "strip MotorPower(NumberInput=8)" }, Program());
            Home();
            // Reopening after going home checks that the deletion also reached the saved project.
            Open(name);
            Assert.Equal(new[] { "strip MotorPower(NumberInput=8)" }, Program());
        }

        [Fact]
        public void TheNumberKeypadSetsTheValueInTheParametersFormatAndATapOutsideClosesIt()
        {
            NewProject();
            Drag("WaitFor", "to 400,900");
            Drag("DisplayAdd", "to 1000,900");
            // Parameters are addressed by index in creation order: the unindexed one is WaitFor's,
            // [1] is DisplayAdd's, and [2] the loose number's.
            app.Click("\"NumberInput PBV\"");
            // A wait takes a positive decimal: the keypad has the decimal key and no sign key.
            Assert.True(Shown("KeyboardDot"));
            Assert.False(Shown("KeyboardAddSubtract"));
            // Two, dot, five yields 2.5, as asserted at the end.
            foreach (string key in new[] { "KeyboardTwo", "KeyboardDot", "KeyboardFive" }) app.Click(key);
            app.Do("tap 1500,700", "[Start] tapped: ");
            Thread.Sleep(800);
            Assert.False(Shown("NumericalKeyboard(Clone)"));
            // Adding to the display takes a sign.
            app.Click("\"NumberInput PBV[1]\"");
            // The sign key alone turns DisplayAdd's value into -1.
            app.Click("KeyboardAddSubtract");
            app.Do("tap 1500,700", "[Start] tapped: ");
            // A loose number takes both keys too.
            Drag("NumberInput", "to 1000,500");
            app.Click("\"NumberInput PBV[2]\"");
            // The sign is pressed after the first digit, and the result is still -3.6.
            foreach (string key in new[] { "KeyboardThree", "KeyboardAddSubtract", "KeyboardDot", "KeyboardSix" }) app.Click(key);
            app.Do("tap 1500,700", "[Start] tapped: ");
            List<string> program = Program();
            Assert.Contains(program, l => l.StartsWith("strip DisplayAdd(NumberInput=-1 "));
            Assert.Contains("strip WaitFor(NumberInput=2.5)", program);
            Assert.Contains("loose NumberInput=-3.6", program);
        }

        [Fact]
        public void ColourPictureAndSoundParametersOpenTheirKeyboardsAndTextParametersTakeTypedText()
        {
            NewProject();
            Drag("Light", "to 400,900");
            Drag("DisplayBackground", "to 900,900");
            Drag("PlaySound", "to 1400,900");
            app.Click("\"NumberInput PBV\"");
            // Colour 3, picture 5 and the untouched sound 1 become the parameter values in the
            // final assert.
            app.Click("ColorPalette(Clone)/Content/3");
            app.Do("tap 1500,700", "[Start] tapped: ");
            Thread.Sleep(800);
            app.Click("\"NumberInput PBV[1]\"");
            app.Click("PicturePalette(Clone)/Content/5/InteractionButton");
            app.Do("tap 1500,700", "[Start] tapped: ");
            Thread.Sleep(800);
            app.Click("\"NumberInput PBV[2]\"");
            Assert.True(Shown("AudioPreview(Clone)"));
            app.Do("tap 1500,700", "[Start] tapped: ");
            app.Do("drag PalettePanel(Clone) by -800,0", "[Start] dragged: ");
            Drag("PaletteContent/TextInput", "to 400,500");
            app.Click("\"TextInput PBV\"");
            app.Do("type hello", "[Start] typed: ");
            Assert.Equal(new[] { "loose TextInput=hello", "strip DisplayBackground(NumberInput=5)", "strip Light(NumberInput=3)", "strip PlaySound(NumberInput=1)" },
                Program().OrderBy(l => l, StringComparer.Ordinal));
        }

        [Fact]
        public void ATapTogglesModesALongPressShowsThePortATapOnItChangesItAndTheKeyBlockTakesACharacter()
        {
            NewProject();
            Drag("MotorThisWay", "to 400,900");
            Drag("StartOnKeyPress", "to 900,900");
            Drag("TiltSensorNeutral", "to 1400,900");
            // Tapping the motor block switches it to MotorClockwise, and tapping the tilt sensor
            // switches it to TiltSensorLeft.
            app.Click("\"MotorThisWay IBV\"");
            app.Click("\"TiltSensorNeutral PBV\"");
            app.Do("press \"MotorThisWay IBV\"", "[Start] pressed: ");
            // The long press gives the motor a port, One/Left; the click on the addressing view
            // that follows moves it to One/Right.
            Assert.Contains("port=One/Left", Program().Single(l => l.StartsWith("strip MotorThisWay")));
            app.Click("HardwareAddressingView(Clone)");
            app.Do("press \"StartOnKeyPress IBV\"", "[Start] pressed: ");
            app.Do("type b", "[Start] typed: ");
            Assert.Equal(new[] { "loose TiltSensorNeutral= mode=TiltSensorLeft", "strip MotorThisWay(mode=MotorClockwise port=One/Right)", "strip StartOnKeyPress(key=b)" },
                Program().OrderBy(l => l, StringComparer.Ordinal));
        }

        [Fact]
        public void AWholeNumberTakesNoDecimalKeyAndDeleteTakesTheLastDigitBack()
        {
            NewProject();
            Drag("MotorPower", "to 600,900");
            app.Click("\"NumberInput PBV\"");
            Assert.False(Shown("KeyboardDot"));
            // One, two, delete, five leaves 15.
            foreach (string key in new[] { "KeyboardOne", "KeyboardTwo", "KeyboardDelete", "KeyboardFive" }) app.Click(key);
            app.Do("tap 1500,700", "[Start] tapped: ");
            Assert.Equal(new[] { "strip MotorPower(NumberInput=15)" }, Program());
        }

        [Fact]
        public void AHubAddressGoesRoundTheHubsThenToNoneAndALongPressBringsTheFirstBack()
        {
            NewProject();
            Drag("Light", "to 600,600");
            app.Do("press \"Light IBV\"", "[Start] pressed: ");
            var ports = new List<string>();
            // Each pass records the port shown, then clicks the addressing view once to move to
            // the next hub.
            for (int i = 0; i < 3; i++)
            {
                ports.Add(Regex.Match(Program().Single(), @"port=(\S+)\)").Groups[1].Value);
                app.Click("HardwareAddressingView(Clone)");
            }
            Assert.Equal(new[] { "One/Internal", "Two/Internal", "Three/Internal" }, ports);
            Assert.Equal(new[] { "strip Light(NumberInput=1)" }, Program());
            // After the third click the port is gone from the line and the addressing view is
            // closed.
            Assert.False(Shown("HardwareAddressingView(Clone)"));
            app.Do("press \"Light IBV\"", "[Start] pressed: ");
            Assert.Equal(new[] { "strip Light(NumberInput=1 port=One/Internal)" }, Program());
        }

        [Fact]
        public void ZoomIsKeptPerProjectAndTheCanvasPans()
        {
            string name = NewProject();
            Drag("MotorOff", "to 600,600");
            int[] at = Where("\"MotorOff IBV\"");
            app.Click("zoomIn");
            Thread.Sleep(500);
            // The default width is 200; zooming in makes it 300.
            Assert.Equal(300, Where("\"MotorOff IBV\"")[2]);
            app.Click("reset");
            Thread.Sleep(500);
            // Reset restores both the position and the size taken before zooming.
            Assert.Equal(at, Where("\"MotorOff IBV\""));
            app.Do("drag CanvasScrollRect by 100,50", "[Start] dragged: ");
            Thread.Sleep(500);
            int[] panned = Where("\"MotorOff IBV\"");
            // Panning by 100,50 moves the block right and down without changing its width.
            Assert.True(panned[0] > at[0] && panned[1] > at[1] && panned[2] == 200, string.Join(",", panned));
            app.Click("zoomOut");
            Home();
            Open(name);
            // The zoomed-out width of 150 survives going home and reopening.
            Assert.Equal(150, Where("\"MotorOff IBV\"")[2]);
            // Another project has its own zoom.
            NewProject();
            Drag("MotorOff", "to 600,600");
            Assert.Equal(200, Where("\"MotorOff IBV\"")[2]);
        }

        [Fact]
        public void AReopenedProjectHasItsStripsLooseBlocksParametersModesPortsAndComments()
        {
            string name = NewProject();
            Drag("MotorThisWay", "to 400,900");
            app.Click("\"MotorThisWay IBV\"");
            app.Do("press \"MotorThisWay IBV\"", "[Start] pressed: ");
            Drag("StartOnKeyPress", "to 400,600");
            app.Do("press \"StartOnKeyPress IBV\"", "[Start] pressed: ");
            app.Do("type x", "[Start] typed: ");
            Drag("Repeat", "to 1000,900");
            Drag("MotorOff", "to 1100,850");
            Drag("TiltSensorNeutral", "to 1000,500");
            app.Click("\"TiltSensorNeutral PBV\"");
            app.Do("drag PalettePanel(Clone) by -800,0", "[Start] dragged: ");
            Drag("PaletteContent/CommentBlock", "to 1500,600");
            app.Click("CommentBV");
            app.Do("type kept", "[Start] typed: ");
            // The comment is as big as its bubble, not half again as big.
            Assert.Equal(Where("CommentBV/Background").Skip(2), Where("CommentBV").Skip(2));
            // A text that reads like a date stays text.
            Drag("PaletteContent/CommentBlock", "to 1500,300");
            app.Click("CommentBV[1]");
            app.Do("type 2024-05-01T10:00:00", "[Start] typed: ");
            List<string> program = Program();
            // Six lines: the MotorThisWay, StartOnKeyPress and Repeat strips, the loose tilt
            // sensor, and the two comments.
            Assert.Equal(6, program.Count);
            Home();
            Open(name);
            // The reopened project must list the same lines, compared sorted.
            Assert.Equal(program.OrderBy(l => l, StringComparer.Ordinal), Program().OrderBy(l => l, StringComparer.Ordinal));
        }
    }
}
