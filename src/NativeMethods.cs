/*
 * Declares the managed entry points into the native sensor library through DllImport, taking the
 * library name, calling convention and character set from Constants. Library setup, callback
 * registration and discovery calls come first. Per-connection calls follow, each taking the
 * SRSensorSafeHandle as its first argument, then a few standalone image and point helpers. Data
 * crosses the boundary as plain values and out parameters, caller-owned char or StringBuilder
 * buffers, returned text pointers, raw pointers into caller arrays, and delegates that the native
 * side calls. The class is unsafe only so that these pointer parameters can be declared.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace ZendaDex.Api
{
    /// <summary>
    /// P/Invoke declarations of the native library. Every function returns 0 or a positive value on
    /// success and a negative code of ErrorCodes on failure, unless its declaration returns another
    /// type; each signature follows the call site that uses it.
    /// </summary>
    internal static unsafe class NativeMethods
    {
        #region API

        /// <summary>
        /// No EntryPoint is given, so each method's own name is the exported symbol the runtime
        /// looks up. Renaming this or any other method here breaks the binding at its first call
        /// with EntryPointNotFoundException. The delegate becomes a native function pointer during
        /// marshaling, so the caller must keep it referenced for as long as the native side may
        /// report status through it. Otherwise the garbage collector can reclaim it.
        /// </summary>
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_Initalize(StatusMessageDelegate aStatusMessageCallback);
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_Exit();
        /// <summary>
        /// The version text comes back as a raw pointer rather than a string, so the marshaler
        /// neither copies nor frees it. Reading the text, for example with a Marshal.PtrToString
        /// method that matches the native encoding, is left to the caller.
        /// </summary>
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_GetAPIVersion(out IntPtr aOutVersion);
        /// <summary>
        /// Turns an error code into message text. The text is returned as a raw pointer, for the
        /// same reason as the version text.
        /// </summary>
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_GetErrorMsg(int aErrorCode, out IntPtr aOutMsg);
        /// <summary>
        /// The function name crosses as native text in the Constants character set, and the address
        /// arrives through the out parameter. Calling it needs
        /// Marshal.GetDelegateForFunctionPointer or a function pointer type whose signature and
        /// calling convention match.
        /// </summary>
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_GetProcAddress(string aFunctionName, out IntPtr aOutFunctionPointer);
        /// <summary>
        /// A bool without MarshalAs crosses as a 4-byte value, zero for false and nonzero for true;
        /// this holds for every bool and out bool in this class. The folder path is marshaled only
        /// for the duration of the call, so the native side must copy it if it keeps it.
        /// </summary>
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_EnableFileLogging(bool aIsEnable, string aFolderPath);
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_EnableConsoleLogging(bool aIsEnable);
        /// <summary>
        /// These registrations take no sensor handle, so nothing in their arguments ties a callback
        /// to one connection. As with SR_API_Initalize, each delegate must stay referenced from
        /// managed code, typically in a field, for as long as it can be invoked. A local variable
        /// alone does not keep it alive after the call returns.
        /// </summary>
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_RegisterLiveImageCB(LiveImageDelegate aCallback);
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_RegisterPilImageCB(PilImageDelegate aCallback);
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_RegisterPointCloudCB(PointCloudImageDelegate aCallback);
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_RegisterZilImageCB(ZilImageDelegate aCallback);

        #endregion API

        #region Discovery

        /// <summary>
        /// The user object is an opaque pointer that the marshaler passes through untouched. When
        /// it needs to name a managed object, a GCHandle converted with GCHandle.ToIntPtr is the
        /// usual carrier, and that handle must be freed once the native side no longer holds the
        /// pointer. The delegate needs the same lifetime care as the registration callbacks.
        /// </summary>
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_Discovery_SetCallback(DiscoveryDelegate aCallback, IntPtr aUserObject);
        /// <summary>
        /// A ushort array is blittable, so it is pinned and passed as a pointer to its first
        /// element without being copied. aNumberOfPorts tells the native side how many elements to
        /// read and must not exceed the array length: for ports 40 and 41 it is 2. A null array
        /// arrives as a null pointer.
        /// </summary>
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_Discovery_SetPorts(UInt16[] aPorts, UInt32 aNumberOfPorts);
        /// <summary>
        /// The list arrives through an out parameter of the list type itself; its size and items
        /// are then read with the DetectedSensorList functions below. The example disposes it with
        /// a using block once the loop is done.
        /// </summary>
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_Discovery_GetDetectedSensorList(out DetectedSensorList aOutList);
        /// <summary>
        /// Returns the count itself, and a UInt32 return cannot carry a negative error code. Valid
        /// indexes for SR_API_DetectedSensorList_GetItem run from 0 to size minus 1: a size of 3
        /// allows 0, 1 and 2, and a size of 0 allows none.
        /// </summary>
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern UInt32 SR_API_DetectedSensorList_GetSize(DetectedSensorList aList);
        /// <summary>
        /// Returns the item itself rather than a status, so an out-of-range index cannot be
        /// reported through a negative return here. The value it gives is the argument the
        /// DetectedSensor getters below take.
        /// </summary>
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern DetectedSensor SR_API_DetectedSensorList_GetItem(DetectedSensorList aList, UInt32 aIndex);
        /// <summary>
        /// Takes the raw IntPtr rather than the DetectedSensorList type, so whatever calls it must
        /// supply the native list pointer directly.
        /// </summary>
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_DetectedSensorList_Release(IntPtr aList);
        /// <summary>
        /// Like the other DetectedSensor text getters, this returns IntPtr because a string return
        /// type would make the marshaler free the native memory with CoTaskMemFree after copying
        /// it. With IntPtr, the caller copies the text and the native memory is left alone.
        /// </summary>
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern IntPtr SR_API_DetectedSensor_GetModelName(DetectedSensor aSensorInfo);
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern IntPtr SR_API_DetectedSensor_GetSerialNumber(DetectedSensor aSensorInfo);
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern IntPtr SR_API_DetectedSensor_GetMACAddress(DetectedSensor aSensorInfo);
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern IntPtr SR_API_DetectedSensor_GetIpAddress(DetectedSensor aSensorInfo);
        /// <summary>
        /// Unlike the text getters around it, the port comes back as a plain int, so it needs no
        /// pointer-to-string conversion.
        /// </summary>
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_DetectedSensor_GetPort(DetectedSensor aSensorInfo);
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern IntPtr SR_API_DetectedSensor_GetSubnetMask(DetectedSensor aSensorInfo);
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern IntPtr SR_API_DetectedSensor_GetGateway(DetectedSensor aSensorInfo);

        #endregion Discovery

        #region Connection and sensor information

        /// <summary>
        /// No address is passed, so the handle must already identify the sensor before this call.
        /// The timeout is whole seconds as an int, so the example's TimeSpan.FromSeconds(3) reaches
        /// here as 3. A value such as 2.5 seconds cannot be expressed and must become 2 or 3.
        /// </summary>
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_ConnectSensor(SRSensorSafeHandle aSensor, int aTimeoutInSeconds);
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_DisconnectSensor(SRSensorSafeHandle aSensor);
        /// <summary>
        /// Both outputs are raw char pointers with no length, so each buffer must already be large
        /// enough for what the native side writes. A fixed char array or stackalloc buffer must
        /// stay pinned until the call returns. CharSet does not apply to char*, so each element is
        /// a 16-bit .NET char. Besides the model name, this call also fills a part number buffer.
        /// </summary>
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_GetSensorModelName(SRSensorSafeHandle aSensor, char* aOutModelName, char* aOutPartNumber);
        /// <summary>
        /// The buffer rules of SR_API_GetSensorModelName apply here and to every other char* output
        /// in this class.
        /// </summary>
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_GetSensorPartNumber(SRSensorSafeHandle aSensor, char* aOutPartNumber);
        /// <summary>
        /// The revision is a separate UInt16 output rather than part of the part number text.
        /// </summary>
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_GetSensorPartNumberRevision(SRSensorSafeHandle aSensor, out UInt16 aOutRevision);
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_GetSensorSerialNumber(SRSensorSafeHandle aSensor, char* aOutSerialNumber);
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_GetSensorFirmwareVersion(SRSensorSafeHandle aSensor, char* aOutFirmwareVersion);
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_GetSensorMacAddress(SRSensorSafeHandle aSensor, char* aOutMacAddress);
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_GetSensorOrigin(SRSensorSafeHandle aSensor, out int aOutOriginX, out int aOutOriginY);
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_GetSensorGranularity(SRSensorSafeHandle aSensor, out int aOutGranularityX, out int aOutGranularityY);
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_GetSensorMaxDimensions(SRSensorSafeHandle aSensor, out int aOutMaxWidth, out int aOutMaxHeight);
        /// <summary>
        /// Returns both ends of the range in one call, as doubles, matching the double taken by
        /// SR_API_SetExposureDuration.
        /// </summary>
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_GetExposureDurationRange(SRSensorSafeHandle aSensor, out double aOutMinValueInUS, out double aOutMaxValueInUS);
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_GetMetaDataTimeStampPeriod(SRSensorSafeHandle aSensor, out UInt64 aOutPeriod);
        /// <summary>
        /// Reports how many features exist and how large a buffer they need.
        /// SR_API_GetSensorLicenseFeatures takes exactly these two values, so this call comes
        /// first.
        /// </summary>
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_GetSensorNumberOfLicenseFeatures(SRSensorSafeHandle aSensor, out UInt32 aOutNumberOfFeatures, out UInt32 aOutBufferSize);
        /// <summary>
        /// The string array is marshaled element by element as native strings in the Constants
        /// character set. [In, Out] makes the marshaler copy the strings back into the managed
        /// array after the call. The array needs at least aNumberOfFeatures elements.
        /// </summary>
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_GetSensorLicenseFeatures(SRSensorSafeHandle aSensor, [In, Out] string[] aFeatures, UInt32 aNumberOfFeatures, UInt32 aBufferSize);

        #endregion Connection and sensor information

        #region Regions and binning

        /// <summary>
        /// Arguments go origin X, width, origin Y, height, not the X, Y, width, height order. A
        /// region at column 300, 40 wide, starting at row 380 and 200 high, is passed as 300, 40,
        /// 380, 200. The getter returns the same four values in the same order.
        /// </summary>
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_SetROI(SRSensorSafeHandle aSensor, int aOriginX, int aWidth, int aOriginY, int aHeight);
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_GetROI(SRSensorSafeHandle aSensor, out int aOutOriginX, out int aOutWidth, out int aOutOriginY, out int aOutHeight);
        /// <summary>
        /// Region indexes in the functions below are unsigned, and the count reported here bounds
        /// them: a count of 4 allows indexes 0 to 3.
        /// </summary>
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_GetMaxNumberOfRegions(SRSensorSafeHandle aSensor, out UInt32 aOutNumberOfRegions);
        /// <summary>
        /// The region index comes first, and the rest follows the SR_API_SetROI order. Passed
        /// through unchanged, the example's SetRegion(0, 300, 40, 380, 200) becomes region 0,
        /// origin X 300, width 40, origin Y 380 and height 200.
        /// </summary>
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_SetRegion(SRSensorSafeHandle aSensor, UInt32 aRegionIndex, Int32 aOriginX, Int32 aWidth, Int32 aOriginY, Int32 aHeight);
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_GetRegion(SRSensorSafeHandle aSensor, UInt32 aRegionIndex, out Int32 aOutOriginX, out Int32 aOutWidth, out Int32 aOutOriginY, out Int32 aOutHeight);
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_EnableRegion(SRSensorSafeHandle aSensor, UInt32 aRegionIndex, bool aEnable);
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_IsRegionEnabled(SRSensorSafeHandle aSensor, UInt32 aRegionIndex, out bool aOutIsEnabled);
        /// <summary>
        /// An enum crosses as its underlying integer type, so BinningMode values must match the
        /// native constants one for one. The same holds for every enum parameter and out enum in
        /// this class.
        /// </summary>
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_SetHorizontalBinning(SRSensorSafeHandle aSensor, BinningMode aBinningMode);
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_GetHorizontalBinning(SRSensorSafeHandle aSensor, out BinningMode aOutBinningMode);
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_SetVerticalBinning(SRSensorSafeHandle aSensor, BinningMode aBinningMode);
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_GetVerticalBinning(SRSensorSafeHandle aSensor, out BinningMode aOutBinningMode);

        #endregion Regions and binning

        #region SmartXpress, SmartXtract, SmartXact

        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_SetSmartXpress(SRSensorSafeHandle aSensor, bool aIsEnable);
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_GetSmartXpress(SRSensorSafeHandle aSensor, out bool aOutIsEnabled);
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_SetSmartXpressConfiguration(SRSensorSafeHandle aSensor, string aConfigurationFilePath);
        /// <summary>
        /// A StringBuilder is marshaled as a writable native buffer sized from its Capacity, and
        /// the text is copied back after the call. aSize should equal that capacity so the native
        /// side knows where the buffer ends; for example, new StringBuilder(260) goes with 260.
        /// </summary>
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_GetSmartXpressConfiguration(SRSensorSafeHandle aSensor, StringBuilder aOutConfigurationFilePath, UInt32 aSize);
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_GetSmartXpressNumberOfRegions(SRSensorSafeHandle aSensor, out UInt32 aOutNumberOfRegions);
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_GetSmartXpressRegion(SRSensorSafeHandle aSensor, UInt32 aRegionIndex, out Int32 aOutOriginX, out Int32 aOutWidth, out Int32 aOutOriginY, out Int32 aOutHeight);
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_EnableSmartXtract(SRSensorSafeHandle aSensor, bool aIsEnable);
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_IsEnabledSmartXtract(SRSensorSafeHandle aSensor, out bool aOutIsEnabled);
        /// <summary>
        /// Takes only a file name. SR_API_DisableArchiveSmartXtractData is its counterpart and
        /// takes nothing but the handle.
        /// </summary>
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_ArchiveSmartXtractData(SRSensorSafeHandle aSensor, string aFilename);
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_DisableArchiveSmartXtractData(SRSensorSafeHandle aSensor);
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_SetSmartXtractPreset(SRSensorSafeHandle aSensor, string aPresetFilename);
        /// <summary>
        /// Unlike SR_API_GetSmartXpressConfiguration, the size is passed by reference. The native
        /// side can therefore change it, and the caller sees the new value after the call.
        /// </summary>
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_GetSmartXtractPreset(SRSensorSafeHandle aSensor, StringBuilder aOutPresetFilename, ref UInt32 aBufferSize);
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_SetSmartXtract3DDataGenerationMode(SRSensorSafeHandle aSensor, DataGeneration3DModeType aMode);
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_GetSmartXtract3DDataGenerationMode(SRSensorSafeHandle aSensor, out DataGeneration3DModeType aOutMode);
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_SetSmartXtractAlgorithm(SRSensorSafeHandle aSensor, SmartXtractAlgorithmType aAlgorithmType);
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_GetSmartXtractAlgorithm(SRSensorSafeHandle aSensor, out SmartXtractAlgorithmType aOutAlgorithmType);
        /// <summary>
        /// Takes a plain Int32 rather than an enum, so no managed type limits which values reach
        /// the native side. The getter returns the same raw number.
        /// </summary>
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_SetSmartXactMode(SRSensorSafeHandle aSensor, Int32 aMode);
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_GetSmartXactMode(SRSensorSafeHandle aSensor, out Int32 aOutMode);

        #endregion SmartXpress, SmartXtract, SmartXact

        #region Exposure, gain, prefilter

        /// <summary>
        /// This setter takes a double and SR_API_SetExposureTime takes an int, so a fractional
        /// value such as 12.5 can only be passed here. Both are indexed by aExposureIndex, as is
        /// the brightness threshold.
        /// </summary>
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_SetExposureDuration(SRSensorSafeHandle aSensor, int aExposureIndex, double aExposureTimeUS);
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_GetExposureDuration(SRSensorSafeHandle aSensor, int aExposureIndex, out double aOutExposureTimeUS);
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_SetExposureTime(SRSensorSafeHandle aSensor, int aExposureIndex, int aExposureTimeInUS);
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_GetExposureTime(SRSensorSafeHandle aSensor, int aExposureIndex, out int aOutExposureTimeInUS);
        /// <summary>
        /// Sets how many exposure slots exist, which presumably bounds the aExposureIndex values
        /// used by the indexed exposure and threshold functions.
        /// </summary>
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_SetNumberOfExposureTimes(SRSensorSafeHandle aSensor, int aNumberOfExposureTimes);
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_GetNumberOfExposureTimes(SRSensorSafeHandle aSensor, out int aOutNumberOfExposureTimes);
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_SetMultiExposureMode(SRSensorSafeHandle aSensor, MultipleExposureMergeModeType aMode);
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_GetMultiExposureMode(SRSensorSafeHandle aSensor, out MultipleExposureMergeModeType aOutMode);
        /// <summary>
        /// The optimal value is a UInt32 and cannot be negative. The type argument travels with it
        /// in the same call, and the getter returns both together.
        /// </summary>
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_SetMultiExposureMergeModeOptimalValue(SRSensorSafeHandle aSensor, MultiExposureMergeModeOptimalValueType aOptimalValueType, UInt32 aOptimalValue);
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_GetMultiExposureMergeModeOptimalValue(SRSensorSafeHandle aSensor, out MultiExposureMergeModeOptimalValueType aOutOptimalValueType, out UInt32 aOutOptimalValue);
        /// <summary>
        /// One call sets the enable flag and the gain value together, and the getter returns the
        /// pair through two out parameters.
        /// </summary>
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_SetGain(SRSensorSafeHandle aSensor, bool aIsEnable, int aGainValue);
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_GetGain(SRSensorSafeHandle aSensor, out bool aOutIsEnable, out int aOutGainValue);
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_SetPrefilterDefault(SRSensorSafeHandle aSensor);
        /// <summary>
        /// Both bounds are 16-bit unsigned, 0 to 65535. An int cast unchecked to ushort wraps, so
        /// 65536 becomes 0 and 70000 becomes 4464.
        /// </summary>
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_SetPrefilterLaserLineThickness(SRSensorSafeHandle aSensor, ushort aMin, ushort aMax);
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_GetPrefilterLaserLineThickness(SRSensorSafeHandle aSensor, out ushort aOutMin, out ushort aOutMax);

        #endregion Exposure, gain, prefilter

        #region Triggers

        /// <summary>
        /// Source, enable flag and edge condition are set together in one call, and the getter
        /// returns all three.
        /// </summary>
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_SetStartTrigger(SRSensorSafeHandle aSensor, StartTriggerSource aSource, bool aIsEnable, TriggerEdgeMode aCondition);
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_GetStartTrigger(SRSensorSafeHandle aSensor, out StartTriggerSource aOutSource, out bool aOutIsEnable, out TriggerEdgeMode aOutCondition);
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_SetDataTriggerMode(SRSensorSafeHandle aSensor, DataTriggerMode aMode);
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_GetDataTriggerMode(SRSensorSafeHandle aSensor, out DataTriggerMode aOutMode);
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_SetDataTriggerInternalFrequency(SRSensorSafeHandle aSensor, Int32 aInternalFrequencyHz);
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_GetDataTriggerInternalFrequency(SRSensorSafeHandle aSensor, out Int32 aOutInternalFrequencyHz);
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_SetDataTriggerExternalTriggerSource(SRSensorSafeHandle aSensor, DataTriggerSource aSource);
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_GetDataTriggerExternalTriggerSource(SRSensorSafeHandle aSensor, out DataTriggerSource aOutSource);
        /// <summary>
        /// Divider, delay and edge direction are set together in one call and read back together by
        /// the getter.
        /// </summary>
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_SetDataTriggerExternalTriggerParameters(SRSensorSafeHandle aSensor, Int32 aTriggerDivider, Int32 aTriggerDelay, TriggerEdgeMode aTriggerDirection);
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_GetDataTriggerExternalTriggerParameters(SRSensorSafeHandle aSensor, out Int32 aOutTriggerDivider, out Int32 aOutTriggerDelay, out TriggerEdgeMode aOutTriggerDirection);
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_GetExternalTriggerRate(SRSensorSafeHandle aSensor, out Int32 aOutRateInHz);

        #endregion Triggers

        #region Laser

        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_GetLaserSafetyMode(SRSensorSafeHandle aSensor, out LaserSafetyMode aOutLaserSafetyMode);
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_SetLaserPower(SRSensorSafeHandle aSensor, bool aIsEnable);
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_GetLaserPower(SRSensorSafeHandle aSensor, out bool aOutIsEnable);
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_SetLaserMode(SRSensorSafeHandle aSensor, LaserMode aMode);
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_GetLaserMode(SRSensorSafeHandle aSensor, out LaserMode aOutMode);
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_SetLaserBrightness(SRSensorSafeHandle aSensor, int aPercent);
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_GetLaserBrightness(SRSensorSafeHandle aSensor, out int aOutPercent);

        #endregion Laser

        #region Parameter sets and firmware

        /// <summary>
        /// Takes only a file name. SR_API_SendParameterSetToSensor takes no data argument, so what
        /// it transmits comes from state the native side holds for the handle.
        /// </summary>
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_LoadParameterSetFromFile(SRSensorSafeHandle aSensor, string aFilename);
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_SendParameterSetToSensor(SRSensorSafeHandle aSensor);
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_SaveParameterSet(SRSensorSafeHandle aSensor, string aFilename);
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_UpdateSensorFirmware(SRSensorSafeHandle aSensor, string aFilename);

        #endregion Parameter sets and firmware

        #region Acquisition

        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_SetImageAcquisitionType(SRSensorSafeHandle aSensor, ImageAcquisitionType aImageAcquisitionType);
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_GetImageAcquisitionType(SRSensorSafeHandle aSensor, out ImageAcquisitionType aOutImageAcquisitionType);
        /// <summary>
        /// The flags travel as a bare UInt32, so no managed enum checks which bits are set.
        /// </summary>
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_SetAcquisitionImageTypeFlags(SRSensorSafeHandle aSensor, UInt32 aImageTypeFlags);
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_GetAcquisitionImageTypeFlags(SRSensorSafeHandle aSensor, out UInt32 aOutImageTypeFlags);
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_SetAcquisitionMode(SRSensorSafeHandle aSensor, AcquisitionMode aMode);
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_GetAcquisitionMode(SRSensorSafeHandle aSensor, out AcquisitionMode aOutMode);
        /// <summary>
        /// The count is unsigned; the example asks for 10. A negative int needs an explicit cast,
        /// which turns -1 into 4294967295.
        /// </summary>
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_SetNumberOfProfilesToCapture(SRSensorSafeHandle aSensor, UInt32 aNumberOfProfiles);
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_GetNumberOfProfilesToCapture(SRSensorSafeHandle aSensor, out UInt32 aOutNumberOfProfiles);
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_Set3DLaserLineBrightnessThreshold(SRSensorSafeHandle aSensor, int aExposureIndex, int aThreshold);
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_Get3DLaserLineBrightnessThreshold(SRSensorSafeHandle aSensor, int aExposureIndex, out int aOutThreshold);
        /// <summary>
        /// The example makes every setting, region, profile count, acquisition type and mode, and
        /// subscribes its image handler before this call.
        /// </summary>
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_StartAcquisition(SRSensorSafeHandle aSensor);
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_StopAcquisition(SRSensorSafeHandle aSensor);
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_SetMetaDataLevel(SRSensorSafeHandle aSensor, MetaDataLevel aMetaDataLevel);
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_GetMetaDataLevel(SRSensorSafeHandle aSensor, out MetaDataLevel aOutMetaDataLevel);
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_SetMetaDataExportEnabled(SRSensorSafeHandle aSensor, bool aIsEnable);

        #endregion Acquisition

        #region Reflection filter and performance

        /// <summary>
        /// Algorithm and preset are plain ints rather than enums, so any value reaches the native
        /// side unchecked. The getter returns all three settings together.
        /// </summary>
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_SetReflectionFilter(SRSensorSafeHandle aSensor, bool aIsEnable, int aAlgorithm, int aPreset);
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_GetReflectionFilter(SRSensorSafeHandle aSensor, out bool aOutIsEnable, out int aOutAlgorithm, out int aOutPreset);
        /// <summary>
        /// Returns two values at once: the scan rate and a separate trigger overflow count.
        /// </summary>
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_GetScanRate(SRSensorSafeHandle aSensor, out int aOutScanRateHz, out Int32 aOutTriggerOverflow);
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_GetMaximumScanRate(SRSensorSafeHandle aSensor, out int aOutScanRateHz);
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_GetTransmissionRate(SRSensorSafeHandle aSensor, out int aOutRate);
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_SetPacketSize(SRSensorSafeHandle aSensor, UInt32 aPacketSize);
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_GetPacketSize(SRSensorSafeHandle aSensor, out UInt32 aOutPacketSize);
        /// <summary>
        /// This timeout is in milliseconds as a UInt32, unlike the seconds taken by
        /// SR_API_ConnectSensor, so 3 seconds is 3000 here.
        /// </summary>
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_SetPacketTimeOut(SRSensorSafeHandle aSensor, UInt32 aTimeoutInMs);
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_GetPacketTimeOut(SRSensorSafeHandle aSensor, out UInt32 aOutTimeoutInMs);

        #endregion Reflection filter and performance

        #region Calibration and Z-map

        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_LoadCalibrationDataFromFile(SRSensorSafeHandle aSensor, string aFilename);
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_LoadCalibrationDataFromSensor(SRSensorSafeHandle aSensor);
        /// <summary>
        /// Reports through an out bool whether the sensor holds calibration data.
        /// SR_API_LoadCalibrationDataFromSensor reads from the sensor, while
        /// SR_API_LoadCalibrationDataFromFile takes a path instead.
        /// </summary>
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_IsCalibrationDataAvailableOnSensor(SRSensorSafeHandle aSensor, out bool aOutIsAvailable);
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_IsCalibrationDataXEnhancementAvailable(SRSensorSafeHandle aSensor, out bool aOutIsAvailable);
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_SetCalibrationDataXEnhancement(SRSensorSafeHandle aSensor, bool aIsEnable);
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_GetCalibrationDataXEnhancement(SRSensorSafeHandle aSensor, out bool aOutIsEnable);
        /// <summary>
        /// The point pointer is passed without copying, so the native side works on the caller's
        /// memory directly. The caller must keep it pinned, for example with fixed, until the call
        /// returns.
        /// </summary>
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_ApplyTransportResolution(SRSensorSafeHandle aSensor, Point3F* aPoints, int aWidth, int aHeight);
        /// <summary>
        /// Takes no sensor handle, so it works only on the points and offset given. The same
        /// pinning rule applies.
        /// </summary>
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_ApplyTransportResolutionOffset(float aOffsetX, Point3F* aPoints, int aNumberOfPoints);
        /// <summary>
        /// Origin and width are signed here, while SR_API_CreateZMap takes them as UInt32, so a
        /// caller moving values between the two must convert them. The reported Z-map width is what
        /// the destination buffers of SR_API_CreateZMap are sized from.
        /// </summary>
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_GetZmapDimensions(SRSensorSafeHandle aSensor, Int32 aOriginX, int aWidth, float aLateralResolution, float aVerticalResolution,
                                                            out UInt32 aOutZMapWidth, out float aOutFovRange, out float aOutFovStartPos, out float aOutFovEndPos);
        /// <summary>
        /// The source and destination buffers are raw ushort pointers, each pinned only for the
        /// duration of the call. The Z-map width is passed by reference, so the native side can
        /// update it and the caller must read it back after the call.
        /// </summary>
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_CreateZMap(SRSensorSafeHandle aSensor, UInt32 aOriginX, UInt32 aWidth, UInt32 aHeight, float aLateralResolution, float aVerticalResolution,
                                                     ushort* aSrcProfileBuffer, ushort* aSrcIntensityBuffer, ushort* aSrcLaserLineThicknessBuffer,
                                                     ref UInt32 aZMapWidth, ushort* aDstZMapBuffer, ushort* aDstIntensityBuffer, ushort* aDstLaserLineThicknessBuffer);
        /// <summary>
        /// Returns a default lateral and vertical resolution as a pair. SR_API_SetZmapResolution
        /// and SR_API_GetZmapResolution use the same two floats in the same order.
        /// </summary>
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_GetDefaultZmapResolution(SRSensorSafeHandle aSensor, out float aOutLateralResolution, out float aOutVerticalResolution);
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_SetZmapResolution(SRSensorSafeHandle aSensor, float aLateralResolution, float aVerticalResolution);
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_GetZmapResolution(SRSensorSafeHandle aSensor, out float aOutLateralResolution, out float aOutVerticalResolution);
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_GetMeasurementRange(SRSensorSafeHandle aSensor, out Int32 aOutMin, out Int32 aOutMax);
        /// <summary>
        /// Pitch and yaw are set by separate calls, each taking a single float in degrees.
        /// </summary>
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_SetTiltCorrectionPitch(SRSensorSafeHandle aSensor, float aDegree);
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_GetTiltCorrectionPitch(SRSensorSafeHandle aSensor, out float aOutDegree);
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_SetTiltCorrectionYaw(SRSensorSafeHandle aSensor, float aDegree);
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_GetTiltCorrectionYaw(SRSensorSafeHandle aSensor, out float aOutDegree);
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_SetTransportResolution(SRSensorSafeHandle aSensor, float aTransportResolution);
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_GetTransportResolution(SRSensorSafeHandle aSensor, out float aOutTransportResolution);

        #endregion Calibration and Z-map

        #region Temperature

        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_GetSensorTemperature(SRSensorSafeHandle aSensor, out float aOutTemperature);
        /// <summary>
        /// The count reported here bounds the temperature sensor indexes taken by the functions
        /// below: a count of 2 allows indexes 0 and 1.
        /// </summary>
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_GetNumberOfTemperatureSensors(SRSensorSafeHandle aSensor, out UInt32 aOutNumberOfTemperatureSensors);
        /// <summary>
        /// The name comes back as a raw pointer, which the marshaler does not copy or free; the
        /// description getter below works the same way.
        /// </summary>
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_GetTemperatureSensorName(SRSensorSafeHandle aSensor, UInt32 aTemperatureSensorIndex, out IntPtr aOutName);
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_GetTemperatureSensorDescription(SRSensorSafeHandle aSensor, UInt32 aTemperatureSensorIndex, out IntPtr aOutDescription);
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_GetTemperatureSensorValue(SRSensorSafeHandle aSensor, UInt32 aTemperatureSensorIndex, out float aOutValue);
        /// <summary>
        /// Enables or disables logging for one indexed temperature sensor at a time.
        /// </summary>
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_SetTemperatureSensorDataLogging(SRSensorSafeHandle aSensor, UInt32 aTemperatureSensorIndex, bool aEnable);
        /// <summary>
        /// Same delegate lifetime rule as the other callbacks: the delegate must stay referenced
        /// until SR_API_StopTemperatureDataLogging. The user object is passed through as an opaque
        /// pointer, and the interval is in milliseconds.
        /// </summary>
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_StartTemperatureDataLogging(SRSensorSafeHandle aSensor, UInt32 aIntervalInMS, TemperatureDataLoggingDelegate aCallback, IntPtr aUserObject);
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_StopTemperatureDataLogging(SRSensorSafeHandle aSensor);

        #endregion Temperature

        #region Network and digital I/O

        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_SetSensorSubnetMask(SRSensorSafeHandle aSensor, string aSubnetMask);
        /// <summary>
        /// No length is passed, so the char buffer must be large enough for the mask text, as for
        /// the other char* outputs.
        /// </summary>
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_GetSensorSubnetMask(SRSensorSafeHandle aSensor, char* aOutSubnetMask);
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_SetSensorNetworkGateway(SRSensorSafeHandle aSensor, string aGateway);
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_GetSensorNetworkGateway(SRSensorSafeHandle aSensor, char* aOutGateway);
        /// <summary>
        /// The address is passed as text and the port as a UInt16, so port values run from 0 to
        /// 65535.
        /// </summary>
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_ChangeSensorIpAddress(SRSensorSafeHandle aSensor, string aIpAddress, UInt16 aPort);
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_SetDigitalOutput(SRSensorSafeHandle aSensor, DigitalOutput aChannel, bool aIsEnable);
        /// <summary>
        /// Binds an internal signal to an output channel together with a float pulse length. The
        /// getter returns both for the channel given.
        /// </summary>
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_SetOutputSignal(SRSensorSafeHandle aSensor, DigitalOutput aChannel, InternalSignal aInternalSignal, float aLengthInUS);
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_GetOutputSignal(SRSensorSafeHandle aSensor, DigitalOutput aChannel, out InternalSignal aOutInternalSignal, out float aOutLengthInUS);
        /// <summary>
        /// The output channel is a plain int here, while SR_API_SetDigitalOutput takes a
        /// DigitalOutput enum, so nothing checks the channel value on the managed side.
        /// </summary>
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_SetReadyForAcquisitionStatus(SRSensorSafeHandle aSensor, int aOutputChannel, bool aIsEnable);
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_GetReadyForAcquisitionStatus(SRSensorSafeHandle aSensor, int aOutputChannel, out bool aOutStatus);

        #endregion Network and digital I/O

        #region Filters

        /// <summary>
        /// aExcludeZeros is a UInt32, not a bool, so it crosses as a 4-byte number. Source and
        /// destination are raw pointers that must stay pinned during the call. The width and height
        /// describe their extent: a 1280 by 10 image is 12800 ushort elements.
        /// </summary>
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_MeanFilter(UInt32 aKernelSizeX, UInt32 aKernelSizeY, UInt32 aExcludeZeros, UInt32 aImageWidth, UInt32 aImageHeight, ushort* aSrcImage, ushort* aDstImage);
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_MedianFilter(UInt32 aKernelSizeX, UInt32 aKernelSizeY, UInt32 aExcludeZeros, UInt32 aImageWidth, UInt32 aImageHeight, ushort* aSrcImage, ushort* aDstImage);
        /// <summary>
        /// The neighbour ratio is a double, and the kernel sizes and outlier height are unsigned.
        /// Buffer rules are the same as for the mean and median filters.
        /// </summary>
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_OutlierFilter_2DHeight(UInt32 aKernelSizeX, UInt32 aKernelSizeY, UInt32 aOutlierHeight, double aNeighbourRatio, UInt32 aImageWidth, UInt32 aImageHeight, ushort* aSrcImage, ushort* aDstImage);
        /// <summary>
        /// Takes a single image pointer and no destination, so any result can reach the caller only
        /// through that same buffer. The preset crosses as its enum's underlying integer.
        /// </summary>
        [DllImport(Constants.mApiDllName, CallingConvention = Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
        internal static extern int SR_API_SmoothImage(ushort* aImage, UInt32 aImageWidth, UInt32 aImageHeight, SmoothingPresets aPreset);

        #endregion Filters
    }
}
