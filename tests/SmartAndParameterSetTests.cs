/*
 * Exercises the sensor's SmartXpress, SmartXtract and SmartXact settings, its license features,
 * firmware update, and the save, load and send cycle of parameter sets. Every test gets its own
 * sensor from the base class's Connect and writes any input files with TempFile. Failures are
 * checked by their API error code through AssertApiError, and the tests confirm that a rejected
 * call leaves the earlier state in place. The parameter-set test shows the required order: loading
 * a file only stages values, and only SendParameterSetToSensor makes them live.
 */
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace ZendaDex.Api.Tests
{
    public class SmartAndParameterSetTests : ApiTest
    {
        [Fact]
        public void SmartXpressReadsItsConfigurationFile()
        {
            Sensor lSensor = Connect(40);
            lSensor.SetSmartXpress(true);
            Assert.True(lSensor.GetSmartXpress());

            // The file holds two regions, one per line, with values split by a comma and space or
            // by spaces alone; the blank line must be skipped for the count to be 2. Region 1 is
            // the second line, read in the order x, width, y, height, so it gives 500, 100, 600,
            // 50.
            string lPath = TempFile("10, 200, 30, 40\n\n500 100 600 50\n");
            lSensor.SetSmartXpressConfiguration(lPath);
            Assert.Equal(lPath, lSensor.GetSmartXpressConfiguration());
            Assert.Equal(2u, lSensor.GetSmartXpressNumberOfRegions());
            lSensor.GetSmartXpressRegion(1, out int lX, out int lWidth, out int lY, out int lHeight);
            Assert.Equal((500, 100, 600, 50), (lX, lWidth, lY, lHeight));

            // With two regions the valid indices are 0 and 1, so index 2 must fail.
            AssertApiError(-20009, () => lSensor.GetSmartXpressRegion(2, out lX, out lWidth, out lY, out lHeight));
            // A path that does not exist is rejected, and the next assertion checks that the
            // earlier configuration is kept.
            AssertApiError(-4, () => lSensor.SetSmartXpressConfiguration(lPath + ".missing"));
            Assert.Equal(lPath, lSensor.GetSmartXpressConfiguration());
        }

        [Fact]
        public void SmartXtractAndSmartXact()
        {
            Sensor lSensor = Connect(40);
            lSensor.EnableSmartXtract(false);
            Assert.False(lSensor.IsSmartXtractEnabled());
            lSensor.EnableSmartXtract(true);
            Assert.True(lSensor.IsSmartXtractEnabled());

            // No preset has been set on this connection yet, so the getter returns null.
            Assert.Null(lSensor.GetSmartXtractPreset());
            string lPreset = TempFile("preset");
            lSensor.SetSmartXtractPreset(lPreset);
            Assert.Equal(lPreset, lSensor.GetSmartXtractPreset());
            AssertApiError(-4, () => lSensor.SetSmartXtractPreset(lPreset + ".missing"));
            Assert.Equal(lPreset, lSensor.GetSmartXtractPreset());

            lSensor.SetSmartXtract3DDataGenerationMode(DataGeneration3DModeType.BottomEdgeOfLaserLine);
            Assert.Equal(DataGeneration3DModeType.BottomEdgeOfLaserLine, lSensor.GetSmartXtract3DDataGenerationMode());
            lSensor.SetSmartXtractAlgorithm(SmartXtractAlgorithmType.MultiProfileAccuracy);
            Assert.Equal(SmartXtractAlgorithmType.MultiProfileAccuracy, lSensor.GetSmartXtractAlgorithm());
            lSensor.SetSmartXactMode(SmartXactModeType.Metrology);
            Assert.Equal(SmartXactModeType.Metrology, lSensor.GetSmartXactMode());
        }

        [Fact]
        public void LicenseFeaturesAreTheSensorsOwn()
        {
            // Assert.Equal compares the sequences in order, so each sensor must report its own
            // features in this exact order.
            Assert.Equal(new[] { "SmartXtract", "SmartXpress", "MultiExposure" }, Connect(40).GetSensorLicenseFeatures());
            Assert.Equal(new[] { "SmartXtract" }, Connect(41).GetSensorLicenseFeatures());
        }

        [Fact]
        public void UpdateFirmwareRestartsTheSensorWithTheNewVersion()
        {
            Sensor lSensor = Connect(40);
            // The handlers record the order of connection events, so the update must cause exactly
            // one disconnect followed by one reconnect.
            List<string> lEvents = new List<string>();
            lSensor.OnDisconnected += aSensor => lEvents.Add("disconnected");
            lSensor.OnConnected += aSensor => lEvents.Add("connected");
            Assert.Equal("2.4.1", lSensor.FirmwareVersion);

            // The first line of the image file is expected to become the new FirmwareVersion, as
            // the check below shows.
            lSensor.UpdateFirmware(TempFile("3.0.7\nimage data"));
            Assert.Equal(new[] { "disconnected", "connected" }, lEvents);
            Assert.True(lSensor.IsConnectionEstablished);
            Assert.Equal("3.0.7", lSensor.FirmwareVersion);

            // Both a missing file and an empty file must be refused, and the version from the
            // successful update must stay the same.
            AssertApiError(-4, () => lSensor.UpdateFirmware(Path.Combine(Path.GetTempPath(), "missing-firmware.bin")));
            AssertApiError(-9, () => lSensor.UpdateFirmware(TempFile("")));
            Assert.Equal("3.0.7", lSensor.FirmwareVersion);
        }

        [Fact]
        public void ParameterSetRoundTrip()
        {
            Sensor lSensor = Connect(40);
            lSensor.SetRegion(1, 100, 200, 300, 400);
            lSensor.SetLaserBrightness(55);
            lSensor.SetExposureDuration(0, 123.25);
            lSensor.SetTransportResolution(0.25f);
            string lPath = TempFile();
            lSensor.SaveParameterSet(lPath);
            // The saved file is line-based, with one key=value entry per setting.
            Assert.Contains("LaserBrightness=55", File.ReadAllLines(lPath));

            lSensor.SetRegion(1, 0, 64, 0, 32);
            lSensor.SetLaserBrightness(90);
            lSensor.SetExposureDuration(0, 500);
            lSensor.SetTransportResolution(1);
            // Loading does not change the live values: brightness stays at 90 until the staged set
            // is sent.
            lSensor.LoadParameterSetFromFile(lPath);
            Assert.Equal(90, lSensor.GetLaserBrightness());

            List<(MessageType, SubMessageType)> lMessages = new List<(MessageType, SubMessageType)>();
            // The handler is attached after the load, so only messages caused by the send are
            // counted, and exactly one ParameterReceived info message is expected.
            lSensor.OnMessage += (aSensor, aType, aSubType, aData, aMsg) => lMessages.Add((aType, aSubType));
            lSensor.SendParameterSetToSensor();

            Assert.Equal(new[] { (MessageType.Info, SubMessageType.Info_ParameterReceived) }, lMessages);
            lSensor.GetRegion(1, out int lX, out int lWidth, out int lY, out int lHeight);
            Assert.Equal((100, 200, 300, 400), (lX, lWidth, lY, lHeight));
            Assert.Equal(55, lSensor.GetLaserBrightness());
            lSensor.GetExposureDuration(0, out double lDuration);
            Assert.Equal(123.25, lDuration);
            Assert.Equal(0.25f, lSensor.GetTransportResolution());
        }

        [Fact]
        public void ParameterSetErrors()
        {
            Sensor lSensor = Connect(40);
            // With nothing loaded there is nothing to send.
            AssertApiError(-1046, lSensor.SendParameterSetToSensor);
            AssertApiError(-4, () => lSensor.LoadParameterSetFromFile(Path.Combine(Path.GetTempPath(), "missing.parameters")));
            AssertApiError(-9, () => lSensor.LoadParameterSetFromFile(TempFile("this is no parameter set\n")));
            // The valid LaserBrightness line does not save this file: one unknown key rejects the
            // whole set.
            AssertApiError(-9, () => lSensor.LoadParameterSetFromFile(TempFile("LaserBrightness=10\nNoSuchSetting=1\n")));
            // The failed loads above leave nothing staged, so sending still fails.
            AssertApiError(-1046, lSensor.SendParameterSetToSensor);
        }
    }
}
