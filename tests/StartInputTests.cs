/*
 * Drives one app run from the lobby into a new project, builds block strips by dragging from the
 * palette, removes one by dropping it back on the palette, then returns to the lobby and checks
 * what was saved in the single project file, including after a rename. Each step goes through
 * AppRun and is confirmed by its reply line or a screen listing.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace Tests
{
    [Collection("SdkHost")]
    public class StartInputTests
    {
        [Fact]
        public void BlocksDraggedFromThePaletteLandSnapOnTheRightAndGoWhenDroppedOnThePalette()
        {
            using (var app = new AppRun())
            {
                app.ReachLobby();
                app.Click("NewProject");
                app.WaitForState("mode=Programming");
                app.Do("drag MotorPower to 600,600", "[Start] dragged: ");
                Assert.Contains("[Start] strip MotorPower(NumberInput=8)", app.Screen("ProgrammingCanvas"));

                // The second block is dropped half a block right of the first one's right edge,
                // which its left side then overlaps (a block hangs left of the pointer).
                Match block = Regex.Match(app.Screen("\"MotorPower IBV\"")[0], @"@(\d+),(\d+) (\d+)x");
                int right = int.Parse(block.Groups[1].Value) + int.Parse(block.Groups[3].Value);
                app.Do("drag Light to " + right + "," + block.Groups[2].Value, "[Start] dragged: ");
                Thread.Sleep(500);
                app.Do("drag MotorOff to 1200,900", "[Start] dragged: ");
                Thread.Sleep(500);
                var program = app.Screen("ProgrammingCanvas").Where(l => l.StartsWith("[Start] strip")).ToList();
                // Sorting by length puts the longer, joined strip first, so the check does not
                // depend on the order in which the canvas lists its strips.
                Assert.Equal(new[] { "[Start] strip MotorPower(NumberInput=8) > Light(NumberInput=1)", "[Start] strip MotorOff" }, program.OrderByDescending(l => l.Length));

                app.Do("drag \"MotorOff IBV\" to PalettePanel(Clone)", "[Start] dragged: ");
                Thread.Sleep(500);
                Assert.Equal(new[] { "[Start] strip MotorPower(NumberInput=8) > Light(NumberInput=1)" }, app.Screen("ProgrammingCanvas").Where(l => l.StartsWith("[Start] strip")));
                // A repeated name with a space is clicked by the address that the listing prints.
                Assert.Contains(app.Screen("\"Light IBV\""), l => l.Contains(" \"NumberInput PBV\"[1] @"));
                Assert.Contains("clicked", app.Do("click \"NumberInput PBV\"[1]", "[Start] clicked: "));
                app.Do("tap 1500,700", "[Start] tapped: ");

                app.Click("HomeTopbarGroup");
                app.WaitForState("mode=Lobby");
                string saved = File.ReadAllText(Directory.GetFiles(app.ProjectsDir, "*.proj").Single());
                // Single fails unless exactly one project file exists. The strips are stored as a
                // JSON string inside the file, so the pattern matches backslash-escaped quotes. It
                // requires a single strip whose instruction list starts with type 2 and also holds
                // type 7.
                Assert.Matches(@"\\""Strips\\"":\[\{\\""Strip\\"":\{[^\]]*\\""Strip Instructions\\"":\[\{\\""Instruction\\"":\{\\""InstructionType\\"":2,[^\]]*\\""InstructionType\\"":7,[^\]]*\]\}\}\]", saved);

                app.Click("ProjectEditButton");
                app.Do("type @TitleInput My robot", "[Start] typed: ");
                // Waiting until the lobby state lists the new name ensures the rename has finished
                // before the file is read again.
                app.WaitForState("projects=My robot");
                Assert.Contains("\"Name\":\"My robot\"", File.ReadAllText(Directory.GetFiles(app.ProjectsDir, "*.proj").Single()));
            }
        }
    }
}
