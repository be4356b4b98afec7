/*
 * Exercises calibration and Z-map handling on the sensors at loopback ports 40 and 41, each
 * connected through ApiTest.Connect so it is disposed after the test. Calibration comes either
 * from the sensor or from a key=value text file, and the Z-map calls depend on it: the error test
 * shows that Z-map resolution and CreateZMap fail until some calibration is loaded. The two
 * sensors differ, since only port 40's calibration offers X enhancement.
 */
using Xunit;

namespace ZendaDex.Api.Tests
{
    public class CalibrationTests : ApiTest
    {
        [Fact]
        public void CalibrationFromTheSensorAndZmapSettings()
        {
            Sensor lSensor = Connect(40);
            Assert.True(lSensor.IsCalibrationDataAvailableOnSensor());
            // X enhancement reads as unavailable until the calibration is loaded, even though the
            // sensor reports calibration data.
            Assert.False(lSensor.IsCalibrationDataXEnhancementAvailable());
            lSensor.LoadCalibrationDataFromSensor();
            Assert.True(lSensor.IsCalibrationDataXEnhancementAvailable());
            lSensor.SetCalibrationDataXEnhancement(true);
            Assert.True(lSensor.GetCalibrationDataXEnhancement());

            // Before any calibration is loaded this call throws, as CalibrationErrors shows for
            // sensor 41.
            lSensor.GetDefaultZmapResolution(out float lLateral, out float lVertical);
            Assert.Equal((0.05f, 0.01f), (lLateral, lVertical));
            lSensor.GetZmapResolution(out lLateral, out lVertical);
            Assert.Equal((0.05f, 0.01f), (lLateral, lVertical));
            lSensor.SetZmapResolution(0.1f, 0.02f);
            lSensor.GetZmapResolution(out lLateral, out lVertical);
            Assert.Equal((0.1f, 0.02f), (lLateral, lVertical));

            lSensor.GetMeasurementRange(out int lMin, out int lMax);
            Assert.Equal((1, 16383), (lMin, lMax));
            // 100 columns of 0.05 mm over 0.1 mm; Z = 50 mm + value * 0.01 mm over the measurement range
            lSensor.GetZmapDimensions(0, 100, 0.1f, 0.01f, out int lWidth, out float lRange, out float lStart, out float lEnd);
            Assert.Equal(50, lWidth);
            Assert.Equal(50.01f, lStart, 3);
            Assert.Equal(213.83f, lEnd, 3);
            // Range is end minus start: 213.83 - 50.01 = 163.82.
            Assert.Equal(163.82f, lRange, 3);

            lSensor.SetTiltCorrectionPitch(1.5f);
            lSensor.SetTiltCorrectionYaw(-2.25f);
            Assert.Equal((1.5f, -2.25f), (lSensor.GetTiltCorrectionPitch(), lSensor.GetTiltCorrectionYaw()));

            lSensor.SetTransportResolution(0.5f);
            Assert.Equal(0.5f, lSensor.GetTransportResolution());
            Point3F[] lPoints = new Point3F[6];
            // The six zeroed points form 2 profiles of 3; with resolution 0.5, profile 0 keeps Y =
            // 0 and profile 1 gets Y = 0.5, the profile index times the resolution.
            lSensor.ApplyTransportResolution(lPoints, 3, 2);
            Assert.Equal(new[] { 0f, 0f, 0f, 0.5f, 0.5f, 0.5f }, System.Array.ConvertAll(lPoints, aPoint => aPoint.Y));
        }

        [Fact]
        public void CreateZMapResamplesByTheCalibratedX()
        {
            Sensor lSensor = Connect(41);
            // The file holds one key=value pair per line; XScale 0.5 makes each source column 0.5
            // mm wide, and ZScale and ZOffset give Z = 10 + value * 0.25 mm.
            lSensor.LoadCalibrationDataFromFile(TempFile("XScale=0.5\nXOffset=0\nZScale=0.25\nZOffset=10\nXEnhancement=0\n"));
            lSensor.GetZmapDimensions(0, 4, 1.0f, 0.5f, out int lZMapWidth, out float lRange, out float lStart, out float lEnd);
            // Four source columns of 0.5 mm span 2 mm, and at 1 mm per Z-map column that gives 2
            // columns.
            Assert.Equal(2, lZMapWidth);

            // Two rows of four columns, row-major: row 0 is 100, 0, 200, 300 and row 1 is 40, 80,
            // 0, 120.
            ushort[] lProfiles = { 100, 0, 200, 300, 40, 80, 0, 120 };
            ushort[] lIntensities = { 1, 2, 3, 4, 5, 6, 7, 8 };
            ushort[] lZMap = new ushort[4], lZIntensities = new ushort[4];
            // The output holds rows times Z-map width values, here 2 * 2 = 4; null is passed for
            // the remaining input and output arrays.
            lSensor.CreateZMap(0, 4, 2, 1.0f, 0.5f, lProfiles, lIntensities, null, lZMapWidth, lZMap, lZIntensities, null);

            // Z-map column j takes source column 2j (1 mm over 0.5 mm per column);
            // Z = 10 + value * 0.25 mm, stored over 0.5 mm: 100 -> 70, 200 -> 120, 40 -> 40, no data -> 0
            Assert.Equal(new ushort[] { 70, 120, 40, 0 }, lZMap);
            // Intensities follow the chosen source column, except that row 1 column 2 has no
            // height, so its intensity 7 is dropped and 0 is written.
            Assert.Equal(new ushort[] { 1, 3, 5, 0 }, lZIntensities);
        }

        [Fact]
        public void CalibrationErrors()
        {
            Sensor lSensor = Connect(41);
            ushort[] lZMap = new ushort[4];
            // Sensor 41 has no calibration loaded yet, so both Z-map calls fail with the same
            // code.
            AssertApiError(-20150, () => lSensor.CreateZMap(0, 2, 2, 1, 1, new ushort[4], null, null, 2, lZMap, null, null));
            AssertApiError(-20150, () => lSensor.GetDefaultZmapResolution(out float lLateral, out float lVertical));
            AssertApiError(-4, () => lSensor.LoadCalibrationDataFromFile(TempFile() + ".missing"));
            // An unknown key rejects the whole file even after a valid line, and text without
            // key=value lines is rejected with the same code.
            AssertApiError(-9, () => lSensor.LoadCalibrationDataFromFile(TempFile("XScale=0.5\nColour=blue\n")));
            AssertApiError(-9, () => lSensor.LoadCalibrationDataFromFile(TempFile("not a calibration")));

            lSensor.LoadCalibrationDataFromSensor();
            Assert.False(lSensor.IsCalibrationDataXEnhancementAvailable());
            // Unlike sensor 40, sensor 41's own calibration offers no X enhancement, so turning it
            // on fails.
            AssertApiError(-20151, () => lSensor.SetCalibrationDataXEnhancement(true));
            AssertApiError(-20091, () => lSensor.SetZmapResolution(0, 0.01f));
            AssertApiError(-20090, () => lSensor.SetZmapResolution(0.04f, -1));
            // CreateZMap rejects a zero lateral resolution with the same code as
            // SetZmapResolution.
            AssertApiError(-20091, () => lSensor.CreateZMap(0, 2, 2, 0, 1, new ushort[4], null, null, 2, lZMap, null, null));
        }

        [Fact]
        public void ApplyTransportResolutionOffsetNeedsNoSensor()
        {
            Point3F[] lPoints = { new Point3F(1, 2, 3), new Point3F(-4, 5, 6) };
            // The offset is added to X only: 1 -> 3.5 and -4 -> -1.5, with Y and Z untouched.
            Sensor.ApplyTransportResolutionOffset(2.5f, lPoints);
            Assert.Equal(new[] { new Point3F(3.5f, 2, 3), new Point3F(-1.5f, 5, 6) }, lPoints);
        }
    }
}
