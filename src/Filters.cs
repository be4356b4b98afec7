/*
 * Validates managed ushort image buffers and hands them to native image filters. Each method
 * rejects non-positive sizes, null arrays and arrays shorter than width times height. It then pins
 * the arrays for the duration of the native call and throws through ApiManager.CheckErrorCode on a
 * negative result. The mean, median and outlier filters read a source and write a separate
 * destination, while SmoothImage rewrites one buffer in place.
 */
using System;

namespace ZendaDex.Api
{
    public static class Filters
    {
        
        /// <summary>
        /// Both kernel sizes and both image sizes must be at least 1; either array may be longer
        /// than the image.
        /// </summary>
        public unsafe static void MeanFilter(int aKernelSizeX, int aKernelSizeY, bool aExcludeZeros, int aImageWidth, int aImageHeight, ushort[] aSrcImage, ushort[] aDstImage)
        {
            if (0 >= aKernelSizeX)
                throw new ArgumentException("aKernelSizeX");

            if (0 >= aKernelSizeY)
                throw new ArgumentException("aKernelSizeY");

            if (0 >= aImageWidth)
                throw new ArgumentException("aImageWidth");

            if (0 >= aImageHeight)
                throw new ArgumentException("aImageHeight");

            if (null == aSrcImage)
                throw new ArgumentNullException("aSrcImage");

            if (null == aDstImage)
                throw new ArgumentNullException("aDstImage");

            // For example, a 640 x 480 image needs at least 307200 elements in each array. The
            // int-to-uint comparison below is done in long arithmetic.
            UInt32 lNumPixels = (UInt32)(aImageWidth * aImageHeight);
            if (aSrcImage.Length < lNumPixels)
                throw new ArgumentException("aSrcImage");

            if (aDstImage.Length < lNumPixels)
                throw new ArgumentException("aDstImage");

            // fixed pins both arrays so the garbage collector cannot move them while native code
            // reads and writes through the pointers, which are valid only inside this block.
            fixed (ushort* lSrcImagePtr = aSrcImage, lDstImagePtr = aDstImage)
            {
                // aExcludeZeros is passed as 1 or 0. A negative native result throws
                // ZendaDexApiException.
                ApiManager.CheckErrorCode(NativeMethods.SR_API_MeanFilter((UInt32)aKernelSizeX, (UInt32)aKernelSizeY, (UInt32)(aExcludeZeros ? 1 : 0), (UInt32)aImageWidth, (UInt32)aImageHeight, lSrcImagePtr, lDstImagePtr));
            }
        }

        /// <summary>
        /// Same validation and pinning as MeanFilter; only the native routine differs.
        /// </summary>
        public unsafe static void MedianFilter(int aKernelSizeX, int aKernelSizeY, bool aExcludeZeros, int aImageWidth, int aImageHeight, ushort[] aSrcImage, ushort[] aDstImage)
        {
            if (0 >= aKernelSizeX)
                throw new ArgumentException("aKernelSizeX");

            if (0 >= aKernelSizeY)
                throw new ArgumentException("aKernelSizeY");

            if (0 >= aImageWidth)
                throw new ArgumentException("aImageWidth");

            if (0 >= aImageHeight)
                throw new ArgumentException("aImageHeight");

            if (null == aSrcImage)
                throw new ArgumentNullException("aSrcImage");

            if (null == aDstImage)
                throw new ArgumentNullException("aDstImage");

            UInt32 lNumPixels = (UInt32)(aImageWidth * aImageHeight);
            if (aSrcImage.Length < lNumPixels)
                throw new ArgumentException("aSrcImage");

            if (aDstImage.Length < lNumPixels)
                throw new ArgumentException("aDstImage");

            fixed (ushort* lSrcImagePtr = aSrcImage, lDstImagePtr = aDstImage)
            {
                // As in MeanFilter, the exclude-zeros flag travels as 1 or 0.
                ApiManager.CheckErrorCode(NativeMethods.SR_API_MedianFilter((UInt32)aKernelSizeX, (UInt32)aKernelSizeY, (UInt32)(aExcludeZeros ? 1 : 0), (UInt32)aImageWidth, (UInt32)aImageHeight, lSrcImagePtr, lDstImagePtr));
            }
        }

        /// <summary>
        /// Unlike the kernel sizes, aOutlierHeight may be zero, and aNeighbourRatio is passed to
        /// native code without any check.
        /// </summary>
        public unsafe static void OutlierFilter_2DHeight(int aKernelSizeX, int aKernelSizeY, int aOutlierHeight, double aNeighbourRatio, int aImageWidth, int aImageHeight, ushort[] aSrcImage, ushort[] aDstImage)
        {
            if (0 >= aKernelSizeX)
                throw new ArgumentException("aKernelSizeX");

            if (0 >= aKernelSizeY)
                throw new ArgumentException("aKernelSizeY");

            // Only negative outlier heights are rejected.
            if (0 > aOutlierHeight)
                throw new ArgumentException("aOutlierHeight");

            if (0 >= aImageWidth)
                throw new ArgumentException("aImageWidth");

            if (0 >= aImageHeight)
                throw new ArgumentException("aImageHeight");

            if (null == aSrcImage)
                throw new ArgumentNullException("aSrcImage");

            if (null == aDstImage)
                throw new ArgumentNullException("aDstImage");

            UInt32 lNumPixels = (UInt32)(aImageWidth * aImageHeight);
            if (aSrcImage.Length < lNumPixels)
                throw new ArgumentException("aSrcImage");

            if (aDstImage.Length < lNumPixels)
                throw new ArgumentException("aDstImage");

            fixed (ushort* lSrcImagePtr = aSrcImage, lDstImagePtr = aDstImage)
            {
                // The ratio is the only floating-point argument; everything else is cast to UInt32
                // after the checks above.
                ApiManager.CheckErrorCode(NativeMethods.SR_API_OutlierFilter_2DHeight((UInt32)aKernelSizeX, (UInt32)aKernelSizeY, (UInt32)aOutlierHeight, aNeighbourRatio, (UInt32)aImageWidth, (UInt32)aImageHeight, lSrcImagePtr, lDstImagePtr));
            }
        }

        /// <summary>
        /// Filters aImageData in place: the same buffer is both input and output, and the preset is
        /// passed through as given.
        /// </summary>
        public unsafe static void SmoothImage(ushort[] aImageData, int aImageWidth, int aImageHeight, SmoothingPresets aPreset)
        {
            if (0 >= aImageWidth)
                throw new ArgumentException("aImageWidth");

            if (0 >= aImageHeight)
                throw new ArgumentException("aImageHeight");

            if (null == aImageData)
                throw new ArgumentNullException("aImageData");

            UInt32 lNumPixels = (UInt32)(aImageWidth * aImageHeight);
            if (aImageData.Length < lNumPixels)
                throw new ArgumentException("aImageData");

            // Pins the single buffer that the native routine overwrites.
            fixed (ushort* lImagePtr = aImageData)
            {
                ApiManager.CheckErrorCode(NativeMethods.SR_API_SmoothImage(lImagePtr, (UInt32)aImageWidth, (UInt32)aImageHeight, aPreset));
            }
        }

    }
}
