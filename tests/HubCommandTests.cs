/*
 * Checks that "hub" lines sent to a fresh app reach the simulated hub in the SDK host child: "hub
 * told" reports the hub's state, a plug command changes port 2, and a tilt value the tilt sensor
 * doesn't take fails with the values it accepts listed.
 */
using Xunit;

namespace Tests
{
    [Collection("SdkHost")]
    public class HubCommandTests
    {
        /// <summary>
        /// The start's "hub" lines reach the simulated hub in the app's SDK host child.
        /// </summary>
        [Fact]
        public void HubLinesReachTheSimulatedHubInTheSdkHostChild()
        {
            using (var app = new AppRun())
            {
                app.WaitFor("LEGO Remote Device SDK: state OK");
                app.Send("hub told");
                Assert.EndsWith("hub 1 port1=motor:0 port2=motion light=index:3 tone=0Hz", app.WaitFor("[Start] hub "));
                app.Send("hub 1 plug 2 tilt");
                app.Send("hub tilt sideways");
                Assert.Contains("port2=tilt", app.WaitFor("[Start] hub "));
                Assert.Contains("not one of neutral|backward", app.WaitFor("[Start] failed: hub tilt"));
            }
        }
    }
}
