/*
 * Checks the static image filters on row-major ushort images with hand-worked expected values. The
 * mean and median filters take window width and height, a flag that excludes zero pixels, then
 * image width and height; windows are clipped at the image border rather than padded. Bad sizes
 * and null arrays raise .NET argument exceptions, while an unknown smoothing preset raises an API
 * error. No sensor is needed, so the class does not derive from ApiTest.
 */
using System;
using Xunit;

namespace ZendaDex.Api.Tests
{
    public class FilterTests
    {
        [Fact]
        public void MeanFilterRoundsHalfUpAndCanExcludeZeros()
        {
            ushort[] lImage = { 1, 2, 3, 4, 5, 6, 7, 8, 9 }, lResult = new ushort[9];
            Filters.MeanFilter(3, 3, false, 3, 3, lImage, lResult);
            // corner 12 / 4 = 3, edges 21 / 6 = 3.5 -> 4 and 27 / 6 = 4.5 -> 5, centre 45 / 9 = 5, ...
            Assert.Equal(new ushort[] { 3, 4, 4, 5, 5, 6, 6, 7, 7 }, lResult);

            ushort[] lSparse = { 0, 4, 6, 0 }, lSparseResult = new ushort[4];
            // Excluding zeros averages only 4 and 6, so the zero pixels are filled with 5 as well.
            Filters.MeanFilter(3, 3, true, 2, 2, lSparse, lSparseResult);
            Assert.Equal(new ushort[] { 5, 5, 5, 5 }, lSparseResult);
            Filters.MeanFilter(3, 3, false, 2, 2, lSparse, lSparseResult);
            Assert.Equal(new ushort[] { 3, 3, 3, 3 }, lSparseResult);    // 10 / 4 = 2.5 -> 3
        }

        [Fact]
        public void MedianFilterTakesTheLowerMiddleValue()
        {
            ushort[] lImage = { 1, 9, 2, 8, 3, 7, 4, 6, 5 }, lResult = new ushort[9];
            // For an even count the lower of the two middle values is taken: the left edge {1, 3,
            // 4, 6, 8, 9} gives 4, not 5.
            Filters.MedianFilter(3, 3, false, 3, 3, lImage, lResult);
            // corner {1, 3, 8, 9} -> 3, top edge {1, 2, 3, 7, 8, 9} -> 3, centre 1..9 -> 5
            Assert.Equal(new ushort[] { 3, 3, 3, 4, 5, 5, 4, 5, 5 }, lResult);

            ushort[] lSparse = { 0, 0, 7, 0 }, lSparseResult = new ushort[4];
            // A window 1 wide and 3 tall reaches only up and down its column: column 0 sees just 7
            // once zeros are excluded, and column 1 sees nothing and stays 0.
            Filters.MedianFilter(1, 3, true, 2, 2, lSparse, lSparseResult);
            Assert.Equal(new ushort[] { 7, 0, 7, 0 }, lSparseResult);
        }

        [Fact]
        public void OutlierFilterClearsPixelsFarFromTheirNeighbours()
        {
            ushort[] lImage = { 100, 100, 100, 100, 500, 100, 100, 100, 0 }, lResult = new ushort[9];
            Filters.OutlierFilter_2DHeight(3, 3, 50, 0.5, 3, 3, lImage, lResult);
            // centre: 7 of 7 non-zero neighbours differ by more than 50; corner: 1 of 3 is not more than half
            Assert.Equal(new ushort[] { 100, 100, 100, 100, 0, 100, 100, 100, 0 }, lResult);

            // With threshold 400 the centre differs from its neighbours by exactly 400, which is
            // not more than the threshold, so nothing changes.
            Filters.OutlierFilter_2DHeight(3, 3, 400, 0.5, 3, 3, lImage, lResult);
            Assert.Equal(lImage, lResult);
        }

        [Fact]
        public void SmoothImageKeepsZerosAndGrowsWithThePreset()
        {
            ushort[] lImage = { 10, 10, 10, 10, 40, 10, 10, 10, 0 };
            // Works in place, yet every value comes from the image as it was: the top-right pixel
            // uses the original 10 beside it, 70 / 4 -> 18, not the new 15, which would give 75 /
            // 4 -> 19.
            Filters.SmoothImage(lImage, 3, 3, SmoothingPresets.Minimal);
            // 3 x 3 window over non-zero pixels: corner 70 / 4 = 17.5 -> 18, centre 110 / 8 = 13.75 -> 14,
            // next to the zero 80 / 5 = 16
            Assert.Equal(new ushort[] { 18, 15, 18, 15, 14, 16, 18, 16, 0 }, lImage);

            ushort[] lRow = { 10, 0, 0, 0, 70 };
            ushort[] lSmoothed = (ushort[])lRow.Clone();
            Filters.SmoothImage(lSmoothed, 5, 1, SmoothingPresets.Medium);   // 7 pixels wide: each sees only itself
            Assert.Equal(lRow, lSmoothed);
            Filters.SmoothImage(lSmoothed, 5, 1, SmoothingPresets.Strong);   // 9 pixels wide: each sees both
            Assert.Equal(new ushort[] { 40, 0, 0, 0, 40 }, lSmoothed);

            // A preset value outside the enum fails with an API error, not an ArgumentException.
            Assert.Equal(ApiManager.GetErrorMessage(-20160),
                Assert.Throws<ZendaDexApiException>(() => Filters.SmoothImage(lImage, 3, 3, (SmoothingPresets)5)).Message);
        }

        [Fact]
        public void FilterArgumentChecks()
        {
            ushort[] lNine = new ushort[9], lFour = new ushort[4];
            Assert.Throws<ArgumentException>(() => Filters.MeanFilter(0, 3, false, 3, 3, lNine, lNine));
            Assert.Throws<ArgumentException>(() => Filters.MedianFilter(3, 3, false, 3, 0, lNine, lNine));
            Assert.Throws<ArgumentException>(() => Filters.OutlierFilter_2DHeight(3, 3, -1, 0.5, 3, 3, lNine, lNine));
            Assert.Throws<ArgumentException>(() => Filters.SmoothImage(lNine, 0, 3, SmoothingPresets.Light));
            // Arrays shorter than image width times height are rejected for input and output
            // alike.
            Assert.Throws<ArgumentException>(() => Filters.MeanFilter(3, 3, false, 3, 3, lFour, lNine));
            Assert.Throws<ArgumentException>(() => Filters.MedianFilter(3, 3, false, 3, 3, lNine, lFour));
            Assert.Throws<ArgumentException>(() => Filters.SmoothImage(lFour, 3, 3, SmoothingPresets.Light));
            Assert.Throws<ArgumentNullException>(() => Filters.MeanFilter(3, 3, false, 3, 3, null, lNine));
            Assert.Throws<ArgumentNullException>(() => Filters.OutlierFilter_2DHeight(3, 3, 1, 0.5, 3, 3, lNine, null));
            Assert.Throws<ArgumentNullException>(() => Filters.SmoothImage(null, 3, 3, SmoothingPresets.Light));
        }
    }
}
