/*
 * Checks sensor settings by writing values and reading them back, the sensors' own range checks
 * with their API error codes, and that a rejected write leaves the stored value as it was. Most
 * tests use the sensor on port 40; the port 41 sensor serves where the two differ, for identity,
 * laser safety mode and the IP change. Region calls take x, width, y, height in that order for
 * setters and getters alike.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Xunit;

namespace ZendaDex.Api.Tests
{
    public class SettingsTests : ApiTest
    {
        [Fact]
        public void SensorInformationIsThatOfTheConnectedSensor()
        {
            // Port 41 must be configured to appear in the list; entries come in port order, so
            // index 1 is sensor 41.
            Discovery.SetPorts(new ushort[] { 40, 41 });
            Sensor lFirst = Connect(40), lSecond = Connect(41);
            using (DetectedSensorList lList = Discovery.GetDetectedSensorList())
            {
                // Identity read over the connection matches what discovery reported for the same
                // port.
                Assert.Equal(lList[0].ModelName, lFirst.ModelName);
                Assert.Equal(lList[1].ModelName, lSecond.ModelName);
                Assert.Equal(lList[1].SerialNumber, lSecond.SerialNumber);
            }

            Assert.Equal("LPS-Sim 1280", lFirst.ModelName);
            Assert.Equal("SIM-1280-040", lFirst.PartNumber);
            Assert.Equal(3, lFirst.PartNumberRevision);
            Assert.Equal("SIM40000123", lFirst.SerialNumber);
            Assert.Equal("2.4.1", lFirst.FirmwareVersion);
            Assert.Equal("SIM-1280-041", lSecond.PartNumber);
            Assert.Equal(5, lSecond.PartNumberRevision);
            Assert.Equal("2.5.0", lSecond.FirmwareVersion);
            Assert.Equal(new Point2I(0, 0), lFirst.Origin);
            // The 1280 by 1024 maximum is the limit that RegionChecksOfTheDevice runs into.
            Assert.Equal(new Size2I(16, 2), lFirst.Granularity);
            Assert.Equal(new Size2I(1280, 1024), lFirst.MaxDimensions);
            Assert.Equal(10.0, lFirst.MinExposureTimeInMicroSeconds);
            Assert.Equal(10000.0, lFirst.MaxExposureTimeInMicroSeconds);
            Assert.Equal(10ul, lFirst.TimestampPeriod);
        }

        [Fact]
        public void RegionsAndBinning()
        {
            Sensor lSensor = Connect(40);
            // Four regions give valid indices 0 to 3.
            Assert.Equal(4u, lSensor.GetMaxNumberOfRegions());
            // At connect only region 0 is enabled, covering 64 by 32 at the origin.
            Assert.True(lSensor.IsRegionEnabled(0));
            Assert.False(lSensor.IsRegionEnabled(1));
            lSensor.GetRegion(0, out int lX, out int lWidth, out int lY, out int lHeight);
            Assert.Equal((0, 64, 0, 32), (lX, lWidth, lY, lHeight));

            lSensor.SetRegion(2, 100, 200, 300, 400);
            lSensor.EnableRegion(2, true);
            lSensor.GetRegion(2, out lX, out lWidth, out lY, out lHeight);
            Assert.Equal((100, 200, 300, 400), (lX, lWidth, lY, lHeight));
            Assert.True(lSensor.IsRegionEnabled(2));

            // SetROI writes region 0, so GetRegion(0) and GetROI read the same values.
            lSensor.SetROI(8, 16, 24, 32);
            lSensor.GetRegion(0, out lX, out lWidth, out lY, out lHeight);
            Assert.Equal((8, 16, 24, 32), (lX, lWidth, lY, lHeight));
            lSensor.GetROI(out lX, out lWidth, out lY, out lHeight);
            Assert.Equal((8, 16, 24, 32), (lX, lWidth, lY, lHeight));

            // Horizontal and vertical binning are separate: setting one leaves the other Off.
            lSensor.SetHorizontalBinning(BinningMode.X2);
            Assert.Equal(BinningMode.X2, lSensor.GetHorizontalBinning());
            Assert.Equal(BinningMode.Off, lSensor.GetVerticalBinning());
            lSensor.SetVerticalBinning(BinningMode.X2);
            Assert.Equal(BinningMode.X2, lSensor.GetVerticalBinning());
        }

        [Fact]
        public void RegionChecksOfTheDevice()
        {
            Sensor lSensor = Connect(40);
            // Index 4 equals the region count of 4, so both calls reject it.
            AssertApiError(-20009, () => lSensor.SetRegion(4, 0, 64, 0, 32));
            AssertApiError(-20009, () => lSensor.EnableRegion(4, true));
            // Width 0 and a region ending past the 1280 columns (1200 + 100 = 1300) give one code;
            // a start at column 1280 itself gives another.
            AssertApiError(-20001, () => lSensor.SetRegion(1, 0, 0, 0, 32));
            AssertApiError(-20001, () => lSensor.SetRegion(1, 1200, 100, 0, 32));
            // Height 0 and a region ending past the 1024 rows (1000 + 32 = 1032) give one code; a
            // start at row 1024 gives another.
            AssertApiError(-20002, () => lSensor.SetROI(0, 64, 0, 0));
            AssertApiError(-20002, () => lSensor.SetROI(0, 64, 1000, 32));
            AssertApiError(-20006, () => lSensor.SetRegion(1, 1280, 64, 0, 32));
            AssertApiError(-20008, () => lSensor.SetRegion(1, 0, 64, 1024, 32));
            // Region 1 reads 0, 64, 0, 32 afterwards, none of the rejected values.
            lSensor.GetRegion(1, out int lX, out int lWidth, out int lY, out int lHeight);
            Assert.Equal((0, 64, 0, 32), (lX, lWidth, lY, lHeight));
        }

        [Fact]
        public void ExposureGainAndPrefilter()
        {
            Sensor lSensor = Connect(40);
            // One exposure time at connect; raising the count to 2 makes index 1 valid, and
            // ExposureChecksOfTheDevice shows index 2 then fails.
            Assert.Equal(1, lSensor.GetNumberOfExposureTimes());
            lSensor.SetNumberOfExposureTimes(2);
            lSensor.SetExposureDuration(1, 250.5);
            lSensor.GetExposureDuration(1, out double lDuration);
            Assert.Equal(250.5, lDuration);
            // The duration and the integer exposure time are one setting: 250.5 reads back as 251,
            // and setting 300 below reads back as 300.0.
            Assert.Equal(251, lSensor.GetExposureTime(1));
            lSensor.SetExposureTime(0, 300);
            lSensor.GetExposureDuration(0, out lDuration);
            Assert.Equal(300.0, lDuration);

            lSensor.SetMultiExposureMode(MultipleExposureMergeModeType.HighAccuracyPointSelector);
            Assert.Equal(MultipleExposureMergeModeType.HighAccuracyPointSelector, lSensor.GetMultiExposureMode());
            lSensor.SetMultiExposureMergeModeOptimalValue(MultiExposureMergeModeOptimalValueType.Intensity, 200);
            lSensor.GetMultiExposureMergeModeOptimalValue(out MultiExposureMergeModeOptimalValueType lType, out uint lValue);
            Assert.Equal((MultiExposureMergeModeOptimalValueType.Intensity, 200u), (lType, lValue));

            lSensor.SetGain(true, 3);
            lSensor.GetGain(out bool lGainOn, out int lGain);
            Assert.Equal((true, 3), (lGainOn, lGain));

            // Saves the defaults first so SetPrefilterDefault can be checked against them after
            // the change.
            lSensor.GetPrefilterLaserLineThickness(out ushort lDefaultMin, out ushort lDefaultMax);
            lSensor.SetPrefilterLaserLineThickness(5, 9);
            lSensor.GetPrefilterLaserLineThickness(out ushort lMin, out ushort lMax);
            Assert.Equal((5, 9), (lMin, lMax));
            lSensor.SetPrefilterDefault();
            lSensor.GetPrefilterLaserLineThickness(out lMin, out lMax);
            Assert.Equal((lDefaultMin, lDefaultMax), (lMin, lMax));
        }

        [Fact]
        public void ExposureChecksOfTheDevice()
        {
            Sensor lSensor = Connect(40);
            lSensor.SetNumberOfExposureTimes(2);
            // With two exposure times, index 2 and -1 both lie outside 0 to 1.
            AssertApiError(-20023, () => lSensor.SetExposureDuration(2, 100));
            AssertApiError(-20023, () => lSensor.GetExposureDuration(-1, out double lDuration));
            // The limits come from the sensor: 10 - 1 = 9 µs is below the minimum and 10000 + 1 =
            // 10001 µs above the maximum, both with the same code.
            AssertApiError(-20024, () => lSensor.SetExposureDuration(0, lSensor.MinExposureTimeInMicroSeconds - 1));
            AssertApiError(-20024, () => lSensor.SetExposureTime(1, (int)lSensor.MaxExposureTimeInMicroSeconds + 1));
        }

        [Fact]
        public void TriggersLaserAndReflectionFilter()
        {
            Sensor lSensor = Connect(40);
            // Each getter returns its setter's values in the same argument order.
            lSensor.SetStartTrigger(StartTriggerSource.Input2, true, TriggerEdgeMode.Both);
            lSensor.GetStartTrigger(out StartTriggerSource lSource, out bool lEnabled, out TriggerEdgeMode lEdge);
            Assert.Equal((StartTriggerSource.Input2, true, TriggerEdgeMode.Both), (lSource, lEnabled, lEdge));
            lSensor.SetDataTriggerMode(DataTriggerMode.External);
            lSensor.GetDataTriggerMode(out DataTriggerMode lMode);
            Assert.Equal(DataTriggerMode.External, lMode);
            lSensor.SetDataTriggerInternalFrequency(2500);
            Assert.Equal(2500, lSensor.GetDataTriggerInternalFrequency());
            lSensor.SetDataTriggerExternalTriggerSource(DataTriggerSource.QuadEncoder);
            Assert.Equal(DataTriggerSource.QuadEncoder, lSensor.GetDataTriggerExternalTriggerSource());
            lSensor.SetDataTriggerExternalTriggerParameters(4, 7, TriggerEdgeMode.FallingEdge);
            lSensor.GetDataTriggerExternalTriggerParameters(out int lDivider, out int lDelay, out TriggerEdgeMode lDirection);
            Assert.Equal((4, 7, TriggerEdgeMode.FallingEdge), (lDivider, lDelay, lDirection));
            Assert.Equal(0, lSensor.GetExternalTriggerRate());

            Assert.Equal(LaserSafetyMode.Software, lSensor.GetLaserSafetyMode());
            // The laser safety mode differs between the two sensors: software on port 40, hardware
            // on port 41.
            Assert.Equal(LaserSafetyMode.Hardware, Connect(41).GetLaserSafetyMode());
            lSensor.SetLaserPower(false);
            Assert.False(lSensor.GetLaserPower());
            lSensor.SetLaserMode(LaserMode.ContinousMode);
            Assert.Equal(LaserMode.ContinousMode, lSensor.GetLaserMode());
            lSensor.SetLaserBrightness(42);
            Assert.Equal(42, lSensor.GetLaserBrightness());
            // Both 101 and -1 are rejected with one code, and the check after them shows that a
            // rejected value does not overwrite 42.
            AssertApiError(-20061, () => lSensor.SetLaserBrightness(101));
            AssertApiError(-20061, () => lSensor.SetLaserBrightness(-1));
            Assert.Equal(42, lSensor.GetLaserBrightness());

            lSensor.SetReflectionFilter(true, 2, 3);
            lSensor.GetReflectionFilter(out bool lFilterOn, out int lAlgorithm, out int lPreset);
            Assert.Equal((true, 2, 3), (lFilterOn, lAlgorithm, lPreset));
        }

        [Fact]
        public void NetworkSettings()
        {
            Sensor lSensor = Connect(40);
            // Parsing both sides compares the addresses themselves rather than how the string is
            // written.
            Assert.Equal(IPAddress.Parse("255.255.255.0"), IPAddress.Parse(lSensor.GetSubnetMask()));
            lSensor.SetSubnetMask("255.255.252.0");
            Assert.Equal("255.255.252.0", lSensor.GetSubnetMask());
            lSensor.SetNetworkGateway("127.0.0.1");
            Assert.Equal("127.0.0.1", lSensor.GetNetworkGateway());
            // A mask with three octets and a name that is not an address are both rejected, and
            // the gateway keeps its earlier value.
            AssertApiError(-20100, () => lSensor.SetSubnetMask("255.255.0"));
            AssertApiError(-20100, () => lSensor.SetNetworkGateway("gateway"));
            Assert.Equal("127.0.0.1", lSensor.GetNetworkGateway());
        }

        [Fact]
        public void ChangeIpAddressMovesTheSensor()
        {
            Sensor lSensor = Connect(41);
            string lSerialNumber = lSensor.SerialNumber;
            bool lDisconnected = false;
            lSensor.OnDisconnected += aSensor => lDisconnected = true;

            // Changing the address drops the current connection and raises OnDisconnected.
            lSensor.ChangeIpAddress(new IPEndPoint(IPAddress.Loopback, 42));
            Assert.True(lDisconnected);

            // Port 42 must be configured before discovery can see the sensor there.
            Discovery.SetPorts(new ushort[] { 40, 41, 42 });
            using (DetectedSensorList lList = Discovery.GetDetectedSensorList())
            {
                // Sorted so the check does not depend on list order; 41 is gone and 42 is listed.
                Assert.Equal(new[] { 40, 42 }, Enumerable.Range(0, lList.Length).Select(aIndex => lList[aIndex].Port).OrderBy(aPort => aPort));
            }
            AssertApiError(-20170, () => Connect(41));
            // The serial number on port 42 is the one read on port 41, so the same device moved.
            Assert.Equal(lSerialNumber, Connect(42).SerialNumber);
        }

        [Fact]
        public void DigitalOutputs()
        {
            Sensor lSensor = Connect(40);
            List<(byte, byte)> lChanges = new List<(byte, byte)>();
            // Outputs arrive as a bit mask in which Channel1 is worth 1 and Channel2 is worth 2,
            // as the sequence 2, 3, 1 shows; inputs stay 0.
            lSensor.OnIOChanged += (aSensor, aInputs, aOutputs) => lChanges.Add((aInputs, aOutputs));

            lSensor.SetDigitalOutput(DigitalOutput.Channel2, true);
            lSensor.SetDigitalOutput(DigitalOutput.Channel1, true);
            lSensor.SetDigitalOutput(DigitalOutput.Channel2, false);
            Assert.Equal(new[] { ((byte)0, (byte)2), ((byte)0, (byte)3), ((byte)0, (byte)1) }, lChanges);

            lSensor.SetOutputSignal(DigitalOutput.Channel2, InternalSignal.ExposureActive, 12.5f);
            lSensor.GetOutputSignal(DigitalOutput.Channel2, out InternalSignal lSignal, out float lLength);
            Assert.Equal((InternalSignal.ExposureActive, 12.5f), (lSignal, lLength));
            lSensor.GetOutputSignal(DigitalOutput.Channel1, out lSignal, out lLength);
            // Channel1 was switched on by SetDigitalOutput, yet its signal setting still reads
            // StaticLow with length 0, so the two are stored apart.
            Assert.Equal((InternalSignal.StaticLow, 0f), (lSignal, lLength));

            lSensor.SetReadyForAcquisitionStatus(1, true);
            Assert.True(lSensor.GetReadyForAcquisitionStatus(1));
            // The status is kept per index; setting index 1 leaves index 0 false.
            Assert.False(lSensor.GetReadyForAcquisitionStatus(0));

            // An output channel of 2 or -1 and a status index of 2 are all rejected with one code.
            AssertApiError(-20050, () => lSensor.SetDigitalOutput((DigitalOutput)2, true));
            AssertApiError(-20050, () => lSensor.SetOutputSignal((DigitalOutput)(-1), InternalSignal.StaticHigh, 1));
            AssertApiError(-20050, () => lSensor.GetReadyForAcquisitionStatus(2));
            // The rejected calls raised no IO change event.
            Assert.Equal(3, lChanges.Count);
        }
    }
}
