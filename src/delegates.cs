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

}
