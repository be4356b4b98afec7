using System;
using System.Runtime.InteropServices;


namespace ZendaDex.Api
{
    /// <summary>
    /// The native library calls this on each sensor appearing or disappearing; aSensorInfo and
    /// aUserObject are raw pointers owned by the caller.
    /// </summary>
    [UnmanagedFunctionPointer(Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
    internal delegate void DiscoveryDelegate(DiscoveryEventType aEventType, IntPtr aSensorInfo, IntPtr aUserObject);

    /// <summary>
    /// The delegate instance passed to native code must stay referenced on the managed side while
    /// registered, or the GC can collect it and the native callback crashes.
    /// </summary>
    [UnmanagedFunctionPointer(Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
    internal delegate int LiveImageDelegate(IntPtr aSensor, ImageDataType aImageDataType, int aOriginX, int aHeight, int aWidth, IntPtr aImageData);

    /// <summary>
    /// The native library reports status, connection, I/O and error messages through this; aSensor
    /// is the native sensor pointer, or zero for a message that belongs to no sensor.
    /// </summary>
    [UnmanagedFunctionPointer(Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
    internal delegate int StatusMessageDelegate(IntPtr aSensor, MessageType aMsgType, SubMessageType aSubMsgType, int aMsgData, string aMsg);

    /// <summary>
    /// Delivers a profile image; the data pointers are owned by the native side and valid only during
    /// the call. A zero intensity or thickness pointer means that channel was not acquired.
    /// </summary>
    [UnmanagedFunctionPointer(Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
    internal delegate int PilImageDelegate(IntPtr aSensor, ImageDataType aImageDataType, int aOriginX, int aHeight, int aWidth, IntPtr aProfileImageData, IntPtr aIntensityImageData, IntPtr aLaserLineThicknessImageData, int aSizeOfExtendedData, IntPtr aExtendedDataBuffer);

    /// <summary>
    /// Delivers a Z-map image; the data pointers are owned by the native side and valid only during
    /// the call.
    /// </summary>
    [UnmanagedFunctionPointer(Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
    internal delegate int ZilImageDelegate(IntPtr aSensor, ImageDataType aImageDataType, int aHeight, int aWidth, float aVerticalRes, float aHorizontalRes, IntPtr aZImageData, IntPtr aIntensityImageData, IntPtr aLaserLineThicknessImageData, float aOriginYMillimeters);

    /// <summary>
    /// Called at each logging interval with one entry per logged temperature sensor.
    /// </summary>
    [UnmanagedFunctionPointer(Constants.mApiCallingConvention, CharSet = Constants.mApiCharSet)]
    internal delegate void TemperatureDataLoggingDelegate(IntPtr aSensorPtr, UInt32 aNumberOfTemperatureData, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] TemperatureData[] aTemperatureDataArray, IntPtr aUserObject);

}
