/*
 * Drives the SDK host child process through the same remote calls the app makes, and checks two
 * things: the JSON events its delegates receive, and the simulated hub's state read back over the
 * same remoting link. ScanForHub and ConnectedHub build the shared starting points. Each test then
 * calls an SDK method and takes the matching event with EventSink.Next, which removes it. Stale
 * events must therefore be drained first, or they would satisfy a later wait. The shared "SdkHost"
 * collection keeps these tests from running in parallel with each other or with SdkHostTests. That
 * matters because all hosts bind one port and some tests change process environment variables.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Device jobs through the real SDK host and its remote API, called as the app calls it,
    /// against the simulated hub (connect IDs: 1 motor and 2 motion sensor on the two ports, 4 voltage,
    /// 5 piezo, 6 RGB light, 7 current).
    /// </summary>
    [Collection("SdkHost")]
    public class SdkDeviceTests
    {
        /// <summary>
        /// Device ID of the simulated hub; hub-level events are matched by searching for this text
        /// in their JSON.
        /// </summary>
        const string HubId = "9057a1b2c3d4";

        /// <summary>
        /// Starts a host child, scans, and returns only once the appear event for HubId has been
        /// taken. If the scan or the 20 s wait in Next throws, the host is disposed before the
        /// rethrow, so no child process or temp folder outlives the test.
        /// </summary>
        static SdkHost ScanForHub()
        {
            var host = SdkHost.StartChild();
            try
            {
                host.Sdk.DeviceManagerWrapper.Scan();
                host.Events.Next("LEDeviceManagerDeviceDidAppear", HubId);
                return host;
            }
            catch (Exception)
            {
                host.Dispose();
                throw;
            }
        }

        /// <summary>
        /// Builds on ScanForHub by connecting and then consuming the interrogation event, one
        /// add-service event per attached IO and the initial input-format confirmations. Tests
        /// therefore start with only the events their own calls cause. Any failure disposes the
        /// host before rethrowing.
        /// </summary>
        static SdkHost ConnectedHub()
        {
            var host = ScanForHub();
            try
            {
                host.Sdk.DeviceManagerWrapper.ConnectToDevice(HubId);
                host.Events.Next("LEDeviceManagerDidFinishInterrogatingDevice", HubId);
                // The trailing comma after each ConnectID ends the number, so "\"ConnectID\":1,"
                // cannot match a JSON field such as "\"ConnectID\":12".
                foreach (var service in new[] { 1, 2, 4, 5, 6, 7 }) host.Events.Next("LEDeviceDidAddService", "\"ConnectID\":" + service + ",");
                // The hub confirms the default input format of each IO but the piezo.
                foreach (var service in new[] { 1, 2, 4, 6, 7 }) host.Events.Next("LEServiceDidUpdateInputFormat", "\"ConnectID\":" + service + ",");
                return host;
            }
            catch (Exception)
            {
                host.Dispose();
                throw;
            }
        }

        [Fact]
        public void ScanFindsTheHub()
        {
            using (var host = ScanForHub())
            {
                // Scanning is stopped before AllDevices is read, so the list is not taken while a
                // scan is still adding devices.
                host.Sdk.DeviceManagerWrapper.StopScanning();
                var devices = JArray.Parse(host.Sdk.DeviceManagerWrapper.AllDevices());
                Assert.Single(devices);
                Assert.Equal(HubId, (string)devices[0]["DeviceID"]);
                Assert.Equal("Sim Hub", (string)devices[0]["DeviceName"]);
                // ConnectedState 0 is the same value the disconnect event reports at the end of
                // the next test, so the hub is seen but not connected.
                Assert.Equal(0, (int)devices[0]["ConnectedState"]);
            }
        }

        [Fact]
        public void ConnectInterrogatesAndAddsEachAttachedIoThenDisconnects()
        {
            using (var host = ScanForHub())
            {
                // Connecting to an ID the scan never reported comes first; the assertion further
                // down expects that no connect-failure event was recorded for it.
                host.Sdk.DeviceManagerWrapper.ConnectToDevice("000000000000");
                host.Sdk.DeviceManagerWrapper.ConnectToDevice(HubId);
                Assert.Contains(HubId, host.Events.Next("LEDeviceManagerWillStartConnectingToDevice"));
                // ConnectedState goes from 3 while interrogating to 4 once interrogation finishes.
                host.Events.Next("LEDeviceManagerDidStartInterrogatingDevice", HubId, "\"ConnectedState\":3");
                var info = JObject.Parse(host.Events.Next("LEDeviceDidUpdateDeviceInfo", HubId));
                Assert.Equal("1.0.0.224", (string)info["DeviceInfo"]["FirmwareRevision"]);
                host.Events.Next("LEDeviceManagerDidFinishInterrogatingDevice", HubId, "\"ConnectedState\":4");
                // Takes the add-service events in ConnectID order 1, 2, 4, 5, 6, 7, so each entry
                // of the expected type array pairs with the ID at the same position.
                var types = new[] { 1, 2, 4, 5, 6, 7 }.Select(id => (int)JObject.Parse(host.Events.Next("LEDeviceDidAddService", "\"ConnectID\":" + id + ","))["ConnectInfo"]["Type"]).ToArray();
                Assert.Equal(new[] { 0x01, 0x23, 0x14, 0x16, 0x17, 0x15 }, types);
                Assert.True(host.Hub.IsConnected);
                Assert.Equal(0, host.Events.Count("LEDeviceManagerDidFailToConnectToDevice"));

                host.Sdk.DeviceManagerWrapper.DisconnectDevice(HubId);
                host.Events.Next("LEDeviceManagerDidDisconnectFromDevice", HubId, "\"ConnectedState\":0");
                // Count does not remove events, so all six removals, one per IO added earlier, are
                // still queued for the Next below.
                Assert.Equal(6, host.Events.Count("LEDeviceDidRemoveService"));
                // The app reads the removed service's ConnectID at the top level.
                Assert.Equal(2, (int)JObject.Parse(host.Events.Next("LEDeviceDidRemoveService", "\"ConnectID\":2"))["ConnectID"]);
                Assert.False(host.Hub.IsConnected);
            }
        }

        [Fact]
        public void RenamingTheHubReportsTheNewName()
        {
            using (var host = ConnectedHub())
            {
                // The rename goes through DeviceWrapper; the event carries both the old and the
                // new name, and the simulated hub holds the new one.
                host.Sdk.DeviceWrapper.ChangeDeviceName(HubId, "Rover");
                var change = JObject.Parse(host.Events.Next("LEDeviceDidChangeName", HubId));
                Assert.Equal("Sim Hub", (string)change["OldDeviceName"]);
                Assert.Equal("Rover", (string)change["DeviceName"]);
                Assert.Equal("Rover", host.Hub.Name);
            }
        }

        [Fact]
        public void MotorRunsBrakesAndDrifts()
        {
            using (var host = ConnectedHub())
            {
                var services = host.Sdk.ServiceWrapper;
                // The motor's initial value report of 0 is consumed first. Otherwise the later
                // wait for NewValue 0 after Brake could be met by this stale event.
                host.Events.Next("LEServiceDidUpdateValueData", "\"ConnectID\":1,", "\"NewValue\":0");
                // Direction 1 with power 60 is expected to show as value -60, and direction 2 with
                // power 30 as +30. The value data therefore carries the direction as a sign.
                services.Run(HubId, "1", "1" /* Left */, "60");
                host.Events.Next("LEServiceDidUpdateValueData", "\"ConnectID\":1,", "\"NewValue\":-60");
                Assert.Equal(-60, host.Hub.MotorPower(1));
                // Service data, by contrast, reports the unsigned power 60 and the direction 1 as
                // separate fields.
                services.UpdateServiceData(HubId, "1");
                var data = JObject.Parse(host.Events.Next("LEServiceUpdateServiceData", "\"ConnectID\":1,"))["ServiceData"];
                Assert.Equal(60, (int)data["Power"]);
                Assert.Equal(1, (int)data["MotorDirection"]);

                services.Brake(HubId, "1");
                host.Events.Next("LEServiceDidUpdateValueData", "\"ConnectID\":1,", "\"NewValue\":0");
                // Brake and Drift both report value 0; only the hub's braking flag tells them
                // apart, true after Brake and false after Drift.
                Assert.True(host.Hub.MotorBraking(1));
                services.Run(HubId, "1", "2" /* Right */, "30");
                host.Events.Next("LEServiceDidUpdateValueData", "\"ConnectID\":1,", "\"NewValue\":30");
                services.Drift(HubId, "1");
                host.Events.Next("LEServiceDidUpdateValueData", "\"ConnectID\":1,", "\"NewValue\":0");
                Assert.False(host.Hub.MotorBraking(1));
                Assert.Equal(0, host.Hub.MotorPower(1));
            }
        }

        [Fact]
        public void RgbLightTakesModeColourIndexDefaultAndOff()
        {
            using (var host = ConnectedHub())
            {
                var services = host.Sdk.ServiceWrapper;
                // Mode 1 (Absolute) must be confirmed by an input-format event before colours are
                // sent as RGB values.
                services.SetRGBLightMode(HubId, "6", "1" /* Absolute */);
                host.Events.Next("LEServiceDidUpdateInputFormat", "\"ConnectID\":6,", "\"Mode\":1");
                Assert.Equal(1, host.Hub.PortMode(6));

                services.ChangeColor(HubId, "6", "{\"R\":1,\"G\":0.5,\"B\":0,\"A\":1}");
                var colour = JObject.Parse(host.Events.Next("LERGBLightDidUpdateColor", "\"ConnectID\":6,"));
                Assert.Equal(1.0, (double)colour["NewColor"]["R"]);
                // Channels in the range 0 to 1 map to bytes: G 0.5 gives 0.5 × 255 = 127.5, and
                // the test expects 127.
                Assert.Equal(new byte[] { 255, 127, 0 }, host.Hub.LightColor(6));
                services.SwitchOff(HubId, "6");
                host.Events.Next("LERGBLightDidUpdateColor", "\"ConnectID\":6,");
                Assert.Equal(new byte[] { 0, 0, 0 }, host.Hub.LightColor(6));
                services.ChangeColorToDefault(HubId, "6");
                host.Events.Next("LERGBLightDidUpdateColor", "\"ConnectID\":6,");
                // The default colour in Absolute mode is expected to be pure blue, 0, 0, 255.
                Assert.Equal(new byte[] { 0, 0, 255 }, host.Hub.LightColor(6));

                services.SetRGBLightMode(HubId, "6", "0" /* Discrete */);
                host.Events.Next("LEServiceDidUpdateInputFormat", "\"ConnectID\":6,", "\"Mode\":0");
                // After the switch back to Discrete mode, the hub is expected to hold index 3,
                // which the event reports as OldColorIndex before the change to 9.
                services.ChangeColorIndex(HubId, "6", "9");
                var index = JObject.Parse(host.Events.Next("LERGBLightDidUpdateColorIndex", "\"ConnectID\":6,"));
                Assert.Equal(3, (int)index["OldColorIndex"]);
                Assert.Equal(9, (int)index["NewColorIndex"]);
                Assert.Equal(9, host.Hub.LightColorIndex(6));
                // In Discrete mode, switching off is reported as a colour-index event with index 0
                // rather than as a colour event.
                services.SwitchOff(HubId, "6");
                host.Events.Next("LERGBLightDidUpdateColorIndex", "\"ConnectID\":6,", "\"NewColorIndex\":0");
                Assert.Equal(0, host.Hub.LightColorIndex(6));
            }
        }

        [Fact]
        public void PiezoPlaysFrequencyAndNoteAndStops()
        {
            using (var host = ConnectedHub())
            {
                var services = host.Sdk.ServiceWrapper;
                services.PlayFrequency(HubId, "5", "1000", "5000");
                // The piezo raises no SDK event for playing, so the test polls the hub's tone
                // state instead.
                Assert.True(SdkHostTests.WaitFor(() => host.Hub.ToneFrequency(5) == 1000));
                Assert.True(host.Hub.TonePlaying(5));
                services.PlayNote(HubId, "5", "10" /* A */, "5", "5000");
                // Note 10 (A) in octave 5 is expected to sound at 880 Hz.
                Assert.True(SdkHostTests.WaitFor(() => host.Hub.ToneFrequency(5) == 880));
                services.StopPlaying(HubId, "5");
                Assert.True(SdkHostTests.WaitFor(() => !host.Hub.TonePlaying(5)));
            }
        }

        [Fact]
        public void PortsTakePluggedIoAndSensorsFollowTiltDistanceAndModes()
        {
            using (var host = ConnectedHub())
            {
                var services = host.Sdk.ServiceWrapper;
                // A tilt sensor plugged in place of the motor on port 1 (hub index 0).
                host.Hub.Plug(1, SimulatedHub.Hub.TiltSensor);
                // Plugging a new device onto an occupied port first raises a removal for the old
                // service, then an add event whose Type 34 identifies the new device.
                host.Events.Next("LEDeviceDidRemoveService", "\"ConnectID\":1");
                Assert.Equal(0, (int)JObject.Parse(host.Events.Next("LEDeviceDidAddService", "\"ConnectID\":1,", "\"Type\":34"))["ConnectInfo"]["HubIndex"]);
                // It starts in its tilt mode, which reports a direction.
                host.Hub.SetTilt(2 /* Right */);
                // The simulated hub is expected to report tilt direction 2 back as NewDirection 2.
                host.Events.Next("LETiltSensorDidUpdateDirection", "\"ConnectID\":1,", "\"NewDirection\":2");
                services.SetTiltSensorMode(HubId, "1", "0" /* Angle */);
                // After the switch to Angle mode, the same tilt is expected to read as X 45 and Y
                // 0.
                var angle = JObject.Parse(host.Events.Next("LETiltSensorDidUpdateAngle", "\"ConnectID\":1,", "\"X\":45"));
                Assert.Equal(0.0, (double)angle["NewAngle"]["Y"]);

                host.Hub.SetDistance(25);
                host.Events.Next("LEMotionSensorDidUpdateDistance", "\"ConnectID\":2,", "\"NewDistance\":25");
                services.SetMotionSensorMode(HubId, "2", "1" /* Count */);
                host.Events.Next("LEServiceDidUpdateInputFormat", "\"ConnectID\":2,", "\"Mode\":1");
                // Arguments are port 2, mode 1 and the values for that mode. Mode 1 is the count
                // mode just confirmed, so the value 7 arrives as Count 7.
                host.Hub.SetSensorValues(2, 1, new float[] { 7 });
                host.Events.Next("LEMotionSensorDidUpdateCount", "\"ConnectID\":2,", "\"Count\":7");
                // The event is expected to show mode 0 and a delta interval of 5, taken from the
                // third and fifth arguments.
                services.UpdateInputFormat(HubId, "2", "0", "2", "5", true);
                host.Events.Next("LEServiceDidUpdateInputFormat", "\"ConnectID\":2,", "\"Mode\":0", "\"DeltaInterval\":5");
                Assert.Equal(0, host.Hub.PortMode(2));

                host.Hub.Unplug(2);
                host.Events.Next("LEDeviceDidRemoveService", "\"ConnectID\":2");
                // Unplugging leaves the port empty, so no add-service event follows the removal.
                // This count relies on every earlier add event having been consumed.
                Assert.Equal(0, host.Events.Count("LEDeviceDidAddService"));
            }
        }

        [Fact]
        public void EachOfTwoHubsIsFound()
        {
            // The host process inherits this process's environment, so the variable must be set
            // before ScanForHub starts it. The finally block clears it so later tests see one hub
            // again.
            Environment.SetEnvironmentVariable("SIMULATED_HUBS", "2");
            try
            {
                using (var host = ScanForHub())
                {
                    // The second simulated hub is matched by its own device ID and name.
                    host.Events.Next("LEDeviceManagerDeviceDidAppear", "9057a1b2c3d5", "Sim Hub 2");
                    Assert.Equal(2, JArray.Parse(host.Sdk.DeviceManagerWrapper.AllDevices()).Count);
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("SIMULATED_HUBS", null);
            }
        }

        [Fact]
        public void HubStateAndVoltageAndCurrentAreReported()
        {
            using (var host = ConnectedHub())
            {
                host.Hub.SetBatteryLevel(42);
                host.Events.Next("LEDeviceDidUpdateBatteryLevel", HubId, "\"BatteryLevel\":42");
                host.Hub.SetButton(true);
                host.Events.Next("LEDeviceDidChangeButtonState", HubId, "\"ButtonState\":true");
                host.Hub.SetLowVoltage(true);
                host.Events.Next("LEDeviceDidUpdateLowVoltageState", HubId, "\"LowVoltageState\":true");
                // Port 4 in mode 0 is given 6500, which is expected as MilliVolts 6500; port 7
                // likewise gets 300 as MilliAmp 300.
                host.Hub.SetSensorValues(4, 0, new float[] { 6500 });
                host.Events.Next("LEVoltageSensorDidUpdateMilliVolts", "\"ConnectID\":4,", "\"MilliVolts\":6500");
                host.Hub.SetSensorValues(7, 0, new float[] { 300 });
                host.Events.Next("LECurrentSensorDidUpdateMilliAmp", "\"ConnectID\":7,", "\"MilliAmp\":300");
            }
        }

        /// <summary>
        /// On an older system (no pairless connections) that still holds a pairing the hub forgot,
        /// the first connect fails and asks whether to unpair.
        /// </summary>
        static void WithStalePairing(Action<SdkHost> test)
        {
            // Both variables are read by the child at start, so they are set before ScanForHub.
            // They are cleared in finally even if the test throws.
            Environment.SetEnvironmentVariable("WINDOWS_API_CONTRACT_VERSION", "3");
            Environment.SetEnvironmentVariable("SIMULATED_HUB_PAIRING", "stale");
            SdkHost host = null;
            try
            {
                host = ScanForHub();
                host.Sdk.DeviceManagerWrapper.ConnectToDevice(HubId);
                // ConnectingState 2 (FailedConnect) is the point where the host asks whether to
                // unpair; the test delegate answers that question.
                host.Events.Next("LEDeviceManagerDidChangeDeviceConnectingState", HubId, "\"ConnectingState\":2" /* FailedConnect */);
                test(host);
            }
            finally
            {
                Environment.SetEnvironmentVariable("WINDOWS_API_CONTRACT_VERSION", null);
                Environment.SetEnvironmentVariable("SIMULATED_HUB_PAIRING", null);
                // host is still null if ScanForHub threw; ScanForHub has then already disposed its
                // own host.
                host?.Dispose();
            }
        }

        [Fact]
        public void ApprovingUnpairRepairsAHubThatLostItsPairing()
        {
            WithStalePairing(host =>
            {
                // Approving the unpair lets the host pair again and finish interrogation, so the
                // hub ends paired with no lost bond.
                host.Sdk.DeviceManagerWrapper.ApproveUnpair(HubId, true);
                host.Events.Next("LEDeviceManagerDidFinishInterrogatingDevice", HubId);
                Assert.True(host.Hub.IsPaired);
                Assert.False(host.Hub.BondLost);
            });
        }

        [Fact]
        public void RefusingUnpairFailsTheConnection()
        {
            WithStalePairing(host =>
            {
                // Refusing leaves the stale pairing, so the connect fails with ConnectedState 0
                // and the hub keeps its lost-bond flag.
                host.Sdk.DeviceManagerWrapper.ApproveUnpair(HubId, false);
                host.Events.Next("LEDeviceManagerDidFailToConnectToDevice", HubId, "\"ConnectedState\":0");
                Assert.True(host.Hub.BondLost);
                Assert.False(host.Hub.IsConnected);
            });
        }
    }
}
