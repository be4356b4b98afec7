/*
 * Drives sensors on ports 40 and 41 through live, profile, Z-map and point-cloud acquisition and
 * checks the delivered images, metadata, archive file and performance figures against a fixed
 * scene computed by ExpectedProfileValue. Prepare puts a connected sensor into a 40-column,
 * 200-row region with ten internally triggered profiles. Each test then attaches handlers to the
 * image events before calling StartAcquisition. Most tests read the captured arrays right after
 * StartAcquisition returns, so they rely on snapshot handlers having run by then; the
 * repeat-snapshot test waits on an event instead. Settings such as metadata level, archive target
 * and resolutions carry over between acquisitions on the same sensor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using Xunit;

namespace ZendaDex.Api.Tests
{
    public class AcquisitionTests : ApiTest
    {
        /// <summary>
        /// The region covers columns 300 to 339 and rows 380 to 579, so it straddles the step at
        /// column 320 and contains both line rows, 560 and 432.
        /// </summary>
        private const int cOriginX = 300, cWidth = 40, cOriginY = 380, cHeight = 200, cProfiles = 10;

        /// <summary>
        /// The stand-in's scene (stubs/zendadex_stub.c): the laser line row in 1/16 pixel, 128 rows
        /// higher on the block across columns 320 to 959.
        /// </summary>
        private static int ExpectedProfileValue(int aColumn, uint aProfile)
        {
            // Worked values: column 300 with profile 0 gives 16 * 560 = 8960, and column 325 with
            // profile 17 gives 16 * 432 + 1 = 6913. The low four bits carry the profile number
            // modulo 16, so consecutive profiles differ and a row mix-up shows.
            int lRow = 560 - (aColumn >= 320 && aColumn < 960 ? 128 : 0);
            return 16 * lRow + (int)(aProfile % 16);
        }

        /// <summary>
        /// Every test builds its sensor here so that region, profile count and trigger mode match
        /// the constants the assertions use; aWidth lets a second sensor use a different width.
        /// </summary>
        private Sensor Prepare(int aPort, ImageAcquisitionType aType, int aWidth = cWidth)
        {
            Sensor lSensor = Connect(aPort);
            lSensor.SetRegion(0, cOriginX, aWidth, cOriginY, cHeight);
            lSensor.SetNumberOfProfilesToCapture(cProfiles);
            lSensor.SetDataTriggerMode(DataTriggerMode.Internal);
            lSensor.SetImageAcquisitionType(aType);
            return lSensor;
        }

        [Fact]
        public void AcquisitionSettingsAndTheirChecks()
        {
            // Each value is read back after it is set to show that the sensor keeps it; exposure
            // index 1 is used only after SetNumberOfExposureTimes(2) has run.
            Sensor lSensor = Connect(40);
            lSensor.SetImageAcquisitionType(ImageAcquisitionType.ZMapIntensityLaserLineThickness);
            Assert.Equal(ImageAcquisitionType.ZMapIntensityLaserLineThickness, lSensor.GetImageAcquisitionType());
            lSensor.SetAcquisitionImageTypeFlags(AcquisitionImageTypeFlags.CalibratedZI | AcquisitionImageTypeFlags.PointCloudP);
            Assert.Equal(AcquisitionImageTypeFlags.CalibratedZI | AcquisitionImageTypeFlags.PointCloudP, lSensor.GetAcquisitionImageTypeFlags());
            lSensor.SetAcquisitionImageTypeFlags(AcquisitionImageTypeFlags.LiveImage);
            lSensor.SetAcquisitionMode(AcquisitionMode.RepeatSnapshot);
            Assert.Equal(AcquisitionMode.RepeatSnapshot, lSensor.GetAcquisitionMode());
            lSensor.SetNumberOfProfilesToCapture(250);
            Assert.Equal(250u, lSensor.GetNumberOfProfilesToCapture());
            lSensor.SetNumberOfExposureTimes(2);
            lSensor.Set3DLaserLineBrightnessThreshold(1, 77);
            Assert.Equal(77, lSensor.Get3DLaserLineBrightnessThreshold(1));
            // The threshold is kept per exposure index, so setting index 1 leaves index 0
            // unchanged.
            Assert.NotEqual(77, lSensor.Get3DLaserLineBrightnessThreshold(0));

            // A rejected flag combination must leave the previously set flags in place, which the
            // next line checks.
            AssertApiError(-20072, () => lSensor.SetAcquisitionImageTypeFlags(AcquisitionImageTypeFlags.LiveImage | AcquisitionImageTypeFlags.UncalibratedP));
            Assert.Equal(AcquisitionImageTypeFlags.LiveImage, lSensor.GetAcquisitionImageTypeFlags());
            AssertApiError(-20080, () => lSensor.SetNumberOfProfilesToCapture(0));
            AssertApiError(-20081, () => lSensor.SetPacketSize(0));
            // No calibration data is loaded on this sensor, unlike in the Z-map and point-cloud
            // tests below, and starting in either type must fail with -20150.
            foreach (ImageAcquisitionType lType in new[] { ImageAcquisitionType.ZMap, ImageAcquisitionType.PointCloud })
            {
                lSensor.SetImageAcquisitionType(lType);
                AssertApiError(-20150, lSensor.StartAcquisition);
            }
        }

        [Fact]
        public void LiveImageShowsTheLaserLine()
        {
            Sensor lSensor = Prepare(40, ImageAcquisitionType.LiveImage);
            byte[] lImage = null;
            lSensor.OnLiveImage += (aSensor, aOriginX, aWidth, aHeight, aData) =>
            {
                // The pixel data is copied into a managed array of width * height bytes, one byte
                // per pixel, in rows of aWidth.
                Assert.Equal((cOriginX, cWidth, cHeight), (aOriginX, aWidth, aHeight));
                lImage = new byte[aWidth * aHeight];
                Marshal.Copy(aData, lImage, 0, lImage.Length);
            };
            lSensor.StartAcquisition();

            Assert.NotNull(lImage);
            for (int lColumn = 0; lColumn < cWidth; lColumn++)
            {
                // Column 300 gives 8960 / 16 - 380 = 180, and column 320 gives 432 - 380 = 52;
                // that pixel must read 250 and every other pixel 8.
                int lLineRow = ExpectedProfileValue(cOriginX + lColumn, 0) / 16 - cOriginY;
                for (int lRow = 0; lRow < cHeight; lRow++)
                    Assert.Equal(lRow == lLineRow ? 250 : 8, lImage[lRow * cWidth + lColumn]);
            }
        }

        [Fact]
        public void ProfileSnapshotWithMetaData()
        {
            Sensor lSensor = Prepare(40, ImageAcquisitionType.Profile);
            int lNativeCalls = 0;
            ushort[] lProfiles = null, lIntensities = new ushort[1];
            MetaData[] lMetaData = null;
            MetaDataCollection lCollection = null;
            Exception lBeforeFirst = null, lNegativeIndex = null;
            // The native handler sees the same image as raw pointers; for the Profile type the
            // intensity pointer is zero, and it must fire exactly once per snapshot.
            lSensor.OnPilImageNative += (aSensor, aType, aOriginX, aHeight, aWidth, aProfile, aIntensity, aThickness, aMeta) =>
            {
                Assert.Equal((ImageDataType.Profile, cOriginX, cProfiles, cWidth), (aType, aOriginX, aHeight, aWidth));
                Assert.Equal(IntPtr.Zero, aIntensity);
                lNativeCalls++;
            };
            // Keeps the arrays and the metadata collection for checks after StartAcquisition
            // returns, and probes the collection's edges: Current before any MoveNext and index -1
            // must both throw.
            lSensor.OnPilImage += (aSensor, aType, aOriginX, aHeight, aWidth, aProfile, aIntensity, aThickness, aMeta) =>
            {
                lProfiles = aProfile;
                lIntensities = aIntensity;
                lCollection = aMeta;
                lMetaData = new MetaData[aMeta.Length];
                lBeforeFirst = Record.Exception(() => aMeta.GetEnumerator().Current);
                lNegativeIndex = Record.Exception(() => aMeta[-1]);
                // With metadata off, reading an element throws InvalidOperationException; the
                // handler turns this into a null lMetaData for the last block of the test.
                try
                {
                    for (int i = 0; i < aMeta.Length; i++)
                        lMetaData[i] = aMeta[i];
                }
                catch (InvalidOperationException) { lMetaData = null; }
            };

            // Version2 carries the exposure time of 100 checked below; the Basic level set later
            // reports 0 there.
            lSensor.SetMetaDataLevel(MetaDataLevel.Version2);
            lSensor.StartAcquisition();
            Assert.Equal(1, lNativeCalls);
            Assert.Null(lIntensities);
            Assert.IsType<InvalidOperationException>(lBeforeFirst);
            Assert.IsType<IndexOutOfRangeException>(lNegativeIndex);
            Assert.Equal(cProfiles, lMetaData.Length);
            for (int lRow = 0; lRow < cProfiles; lRow++)
            {
                MetaData lMeta = lMetaData[lRow];
                // Profile numbers rise by one per row, and each data trigger number runs one ahead
                // of its profile number.
                Assert.Equal(lMetaData[0].ProfileNb + (uint)lRow, lMeta.ProfileNb);
                Assert.Equal(lMeta.ProfileNb + 1, lMeta.DataTriggerNb);
                // one time stamp tick is 1 us (TimestampPeriod 10); 1000 profiles a second
                Assert.Equal(lMetaData[0].TimeStamp + 1000ul * (ulong)lRow, lMeta.TimeStamp);
                Assert.Equal(100u, lMeta.ExposureTime);
                // Each value carries its own ProfileNb modulo 16, so profile 3 expects 8963 at
                // column 300.
                for (int lColumn = 0; lColumn < cWidth; lColumn++)
                    Assert.Equal(ExpectedProfileValue(cOriginX + lColumn, lMeta.ProfileNb), lProfiles[lRow * cWidth + lColumn]);
            }

            // Enabling metadata export switches the level to Basic, and disabling it switches the
            // level to Off.
            lSensor.SetMetaDataExportEnabled(true);
            Assert.Equal(MetaDataLevel.Basic, lSensor.GetMetaDataLevel());
            lSensor.StartAcquisition();
            // Numbering continues across acquisitions: this snapshot's first profile is 10, right
            // after the ten profiles of the first one.
            Assert.Equal(0u, lMetaData[0].ExposureTime);
            Assert.Equal((uint)cProfiles, lMetaData[0].ProfileNb);

            lSensor.SetMetaDataExportEnabled(false);
            Assert.Equal(MetaDataLevel.Off, lSensor.GetMetaDataLevel());
            lSensor.StartAcquisition();
            Assert.Null(lMetaData);
            // lCollection is the collection from this last callback; with metadata off, its
            // indexer throws as well.
            Assert.Throws<InvalidOperationException>(() => lCollection[0]);
        }

        [Fact]
        public void ProfileIntensityAndThicknessFollowExposureAndThreshold()
        {
            Sensor lSensor = Prepare(40, ImageAcquisitionType.ProfileIntensityLaserLineThickness);
            ushort[] lProfiles = null, lIntensities = null, lThicknesses = null;
            ImageDataType lType = ImageDataType.Invalid;
            lSensor.OnPilImage += (aSensor, aType, aOriginX, aHeight, aWidth, aProfile, aIntensity, aThickness, aMeta) =>
                (lType, lProfiles, lIntensities, lThicknesses) = (aType, aProfile, aIntensity, aThickness);

            // The comments below work out intensity 20 * 300 / 10 = 600 and thickness 2 + 300 / 50
            // = 8; the same rule at the 100 us exposure seen in the metadata test gives the
            // thickness of 4 checked in the point-cloud test.
            lSensor.SetExposureDuration(0, 300);
            lSensor.SetLaserBrightness(20);
            lSensor.StartAcquisition();
            Assert.Equal(ImageDataType.ProfileIntensityLaserLineThickness, lType);
            Assert.All(lProfiles, aValue => Assert.NotEqual(0, aValue));
            Assert.All(lIntensities, aValue => Assert.Equal(600, aValue));   // 20 % * 300 us / 10
            Assert.All(lThicknesses, aValue => Assert.Equal(8, aValue));     // 2 + 300 us / 50

            // A threshold of 601 lies just above the 600 intensity, so the line is no longer
            // detected and both profile and intensity drop to 0 at every column.
            lSensor.Set3DLaserLineBrightnessThreshold(0, 601);
            lSensor.StartAcquisition();
            Assert.All(lProfiles, aValue => Assert.Equal(0, aValue));
            Assert.All(lIntensities, aValue => Assert.Equal(0, aValue));
        }

        [Fact]
        public void ZMapImagesAndTheirArchive()
        {
            Sensor lSensor = Prepare(40, ImageAcquisitionType.ZMap);
            // Calibration is loaded first; without it, starting in Z-map type fails with -20150,
            // as the settings test shows.
            lSensor.LoadCalibrationDataFromSensor();
            string lArchive = TempFile();
            List<(ImageDataType, int, int, float, float)> lNative = new List<(ImageDataType, int, int, float, float)>();
            ushort[] lZMap = null, lIntensities = null;
            lSensor.OnZilImageNative += (aSensor, aType, aHeight, aWidth, aVertical, aLateral, aZ, aI, aL, aOriginY) =>
                lNative.Add((aType, aHeight, aWidth, aVertical, aLateral));
            lSensor.OnZilImage += (aSensor, aType, aHeight, aWidth, aVertical, aLateral, aZ, aI, aL, aOriginY) => (lZMap, lIntensities) = (aZ, aI);

            // Each snapshot taken while archiving is enabled appends 2 bytes per value to lArchive
            // + ".xdat".
            lSensor.ArchiveSmartXtractData(lArchive);
            lSensor.StartAcquisition();
            // 40 columns of 0.05 mm at the default 0.05 mm; Z = 50 mm + value * 0.01 mm over 0.01 mm
            Assert.Equal(new[] { (ImageDataType.ZMap, cProfiles, cWidth, 0.01f, 0.05f) }, lNative);
            Assert.Null(lIntensities);
            // Z equals 5000 plus the profile value, so column 300 in row 0 gives 5000 + 8960 =
            // 13960.
            for (int lRow = 0; lRow < cProfiles; lRow++)
                for (int lColumn = 0; lColumn < cWidth; lColumn++)
                    Assert.Equal(5000 + ExpectedProfileValue(cOriginX + lColumn, (uint)lRow), lZMap[lRow * cWidth + lColumn]);
            // 40 columns * 10 profiles * 2 bytes gives 800 bytes after the first snapshot.
            Assert.Equal(cWidth * cProfiles * 2, new FileInfo(lArchive + ".xdat").Length);

            // The first argument is lateral and the second vertical: 0.1 mm halves the 40 columns
            // of 0.05 mm to 20, and the reported vertical step becomes 0.02.
            lSensor.SetZmapResolution(0.1f, 0.02f);
            lSensor.SetImageAcquisitionType(ImageAcquisitionType.ZMapIntensityLaserLineThickness);
            lSensor.StartAcquisition();
            Assert.Equal((ImageDataType.ZMapIntensityLaserLineThickness, cProfiles, cWidth / 2, 0.02f, 0.1f), lNative[1]);
            Assert.Equal(1000, lIntensities[0]);
            // Three channels of 20 columns * 10 profiles * 2 bytes add 1200 bytes, for 2000 in
            // all.
            Assert.Equal(cWidth * cProfiles * 2 + 3 * cWidth / 2 * cProfiles * 2, new FileInfo(lArchive + ".xdat").Length);

            lSensor.DisableArchiveSmartXtractData();
            lSensor.StartAcquisition();
            // With archiving disabled a third image still arrives, but the file stays at 2000
            // bytes.
            Assert.Equal(3, lNative.Count);
            Assert.Equal(cWidth * cProfiles * 2 + 3 * cWidth / 2 * cProfiles * 2, new FileInfo(lArchive + ".xdat").Length);
            File.Delete(lArchive + ".xdat");
        }

        [Fact]
        public void PointCloudThroughCalibrationAndTransportResolution()
        {
            Sensor lSensor = Prepare(40, ImageAcquisitionType.PointCloud);
            lSensor.LoadCalibrationDataFromSensor();
            // A transport resolution of 0.5 sets the Y spacing between profiles to 0.5 mm.
            lSensor.SetTransportResolution(0.5f);
            Point3F[] lPoints = null;
            ushort[] lIntensities = null, lThicknesses = null;
            uint lProfiles = 0;
            int lMetaData = 0;
            lSensor.OnPointCloudImage += (aSensor, aType, aNumPoints, aNumProfiles, aPoints, aIntensity, aThickness, aMeta) =>
            {
                Assert.Equal(ImageDataType.PointCloud, aType);
                Assert.Equal(aNumPoints, (uint)aPoints.Length);
                (lPoints, lIntensities, lThicknesses, lProfiles, lMetaData) = (aPoints, aIntensity, aThickness, aNumProfiles, aMeta.Length);
            };
            lSensor.StartAcquisition();

            // One point per column and profile gives 40 * 10 = 400 points, and there is one
            // metadata entry per profile.
            Assert.Equal((cProfiles, cProfiles), ((int)lProfiles, lMetaData));
            Assert.Equal(cWidth * cProfiles, lPoints.Length);
            Assert.Equal(lPoints.Length, lIntensities.Length);
            Assert.Equal(4, lThicknesses[0]);
            // X = -32 mm + column * 0.05 mm, Y = row * 0.5 mm, Z = 50 mm + value * 0.01 mm
            Point3F lPoint = lPoints[cWidth + 25];
            Assert.Equal(-32f + (cOriginX + 25) * 0.05f, lPoint.X, 4);
            Assert.Equal(0.5f, lPoint.Y);
            Assert.Equal(50f + ExpectedProfileValue(cOriginX + 25, 1) * 0.01f, lPoint.Z, 3);
        }

        [Fact]
        public void RepeatSnapshotRunsUntilAHandlerStopsIt()
        {
            Sensor lSensor = Prepare(40, ImageAcquisitionType.Profile);
            lSensor.SetAcquisitionMode(AcquisitionMode.RepeatSnapshot);
            int lImages = 0;
            ManualResetEventSlim lStopped = new ManualResetEventSlim();
            lSensor.OnPilImage += (aSensor, aType, aOriginX, aHeight, aWidth, aProfile, aIntensity, aThickness, aMeta) =>
            {
                // The handler stops the acquisition itself on the third image and signals the
                // test, which has no other way to learn when repeat mode ended.
                if (3 == ++lImages)
                {
                    aSensor.StopAcquisition();
                    lStopped.Set();
                }
            };
            lSensor.StartAcquisition();

            // The five-second limit keeps a missing stop from hanging the test; the extra 100 ms
            // lets any image arriving after the stop show up as a fourth count.
            Assert.True(lStopped.Wait(TimeSpan.FromSeconds(5)));
            Thread.Sleep(100);
            Assert.Equal(3, lImages);
        }

        [Fact]
        public void EachImageReachesOnlyItsOwnSensor()
        {
            // The sensors on ports 40 and 41 have widths 40 and 24, so the width in each record
            // tells their images apart.
            Sensor lFirst = Prepare(40, ImageAcquisitionType.Profile), lSecond = Prepare(41, ImageAcquisitionType.Profile, 24);
            List<(Sensor, Sensor, int)> lImages = new List<(Sensor, Sensor, int)>();
            foreach (Sensor lSensor in new[] { lFirst, lSecond })
            {
                Sensor lOwner = lSensor;
                // Each handler records the sensor it was attached to, the sender and the width;
                // the expected list, in start order, proves that each image reaches only its own
                // sensor's handler, once.
                lSensor.OnPilImage += (aSensor, aType, aOriginX, aHeight, aWidth, aProfile, aIntensity, aThickness, aMeta) => lImages.Add((lOwner, aSensor, aWidth));
            }
            lSecond.StartAcquisition();
            lFirst.StartAcquisition();

            Assert.Equal(new[] { (lSecond, lSecond, 24), (lFirst, lFirst, cWidth) }, lImages);
        }

        [Fact]
        public void PerformanceFigures()
        {
            Sensor lSensor = Prepare(40, ImageAcquisitionType.ProfileIntensityLaserLineThickness);
            // Full 1280-column width over the 200 rows; the scan-rate figure below depends on the
            // row count at 2 us per row.
            lSensor.SetRegion(0, 0, 1280, cOriginY, cHeight);
            // 1e6 us / (50 us overhead + 2 us * 200 rows + 100 us exposure)
            Assert.Equal(1818, lSensor.GetMaximumScanRate());
            lSensor.GetScanRate(out int lRate, out int lOverflow);
            // Before any acquisition, both scan rate and overflow read 0.
            Assert.Equal((0, 0), (lRate, lOverflow));

            lSensor.SetAcquisitionMode(AcquisitionMode.RepeatSnapshot);
            // 5000 Hz is above the 1818 maximum, so the rate caps at 1818 and the 3182 excess is
            // counted as overflow; both read 0 again after the stop.
            lSensor.SetDataTriggerInternalFrequency(5000);
            lSensor.StartAcquisition();
            lSensor.GetScanRate(out lRate, out lOverflow);
            lSensor.StopAcquisition();
            Assert.Equal((1818, 5000 - 1818), (lRate, lOverflow));
            lSensor.GetScanRate(out lRate, out lOverflow);
            Assert.Equal((0, 0), (lRate, lOverflow));

            lSensor.SetDataTriggerInternalFrequency(1000);
            lSensor.SetAcquisitionMode(AcquisitionMode.Snapshot);
            lSensor.StartAcquisition();
            // 1280 columns * 3 channels * 2 bytes per profile, 1000 profiles a second
            Assert.Equal(7, lSensor.GetTransmissionRate());

            lSensor.SetPacketSize(1500);
            Assert.Equal(1500u, lSensor.GetPacketSize());
            lSensor.SetPacketTimeOut(TimeSpan.FromMilliseconds(2.5));
            // 2.5 ms reads back as 3 ms, so the timeout is kept in whole milliseconds.
            Assert.Equal(TimeSpan.FromMilliseconds(3), lSensor.GetPacketTimeOut());
        }
    }
}
