/*
 * Wraps process-wide setup and teardown of the native sensor library, its version, error text and
 * logging switches, and routes every native callback into managed code. Initialize must run before
 * anything else. It starts the library with the status callback, sets up discovery, and then
 * registers the four image callbacks. A callback that carries a non-zero sensor pointer is passed
 * to Sensor for per-sensor handling. A status message with a zero sensor pointer goes to the
 * global OnMessage event. Every native return code below zero is turned into an exception whose
 * message comes from the library's own error text.
 */
using System;
using System.Runtime.InteropServices;

namespace ZendaDex.Api
{
    public static class ApiManager
    {
        /// <summary>
        /// Same parameters as the native status callback, minus the sensor pointer, because global
        /// messages belong to no sensor.
        /// </summary>
        public delegate void OnMessageDelegate(MessageType aMsgType, SubMessageType aSubMsgType, int aMsgData, string aMsg);
        /// <summary>
        /// Raised only for status messages whose sensor pointer is zero, on the thread that
        /// delivers the native callback.
        /// </summary>
        public static event OnMessageDelegate OnMessage;

        /// <summary>
        /// Each read queries the native library again, and the read throws if the library reports
        /// an error.
        /// </summary>
        public static string Version => GetApiVersion();

        /// <summary>
        /// The native library keeps only function pointers, so these delegates live in static
        /// fields to stay reachable; a collected delegate would leave the registered pointer
        /// dangling.
        /// </summary>
        private static StatusMessageDelegate sStatusMessageDelegate = new StatusMessageDelegate(OnStatusMessage);
        private static LiveImageDelegate sLiveImageDelegate = new LiveImageDelegate(OnLiveImage);
        private static PilImageDelegate sPilImageDelegate = new PilImageDelegate(OnPilImage);
        private static PointCloudImageDelegate sPointCloudImageDelegate = new PointCloudImageDelegate(OnPointCloudImage);
        private static ZilImageDelegate sZilImageDelegate = new ZilImageDelegate(OnZilImage);


        public static void Initialize()
        {
            // The status callback is handed over at start-up, so status messages can arrive before
            // the remaining registrations below.
            int lErrorCode = NativeMethods.SR_API_Initalize(sStatusMessageDelegate);
            if (0 > lErrorCode)
                throw new ZendaDexApiException(lErrorCode);

            // Each step throws at its first negative code, so the callbacks after a failing step
            // stay unregistered.
            CheckErrorCode(Discovery.Initialize());

            CheckErrorCode(NativeMethods.SR_API_RegisterLiveImageCB(sLiveImageDelegate));
            CheckErrorCode(NativeMethods.SR_API_RegisterPilImageCB(sPilImageDelegate));
            CheckErrorCode(NativeMethods.SR_API_RegisterPointCloudCB(sPointCloudImageDelegate));
            CheckErrorCode(NativeMethods.SR_API_RegisterZilImageCB(sZilImageDelegate));
        }

        public static void CleanUp()
        {
            // Shuts down the native library; a negative result throws.
            int lErrorCode = NativeMethods.SR_API_Exit();
            if (0 > lErrorCode)
                throw new ZendaDexApiException(lErrorCode);
        }

        private static string GetApiVersion()
        {
            IntPtr lVersionPtr = IntPtr.Zero;
            int lErrorCode = NativeMethods.SR_API_GetAPIVersion(out lVersionPtr);
            if (0 > lErrorCode)
                throw new ZendaDexApiException(lErrorCode);

            // Copies the native ANSI string into a managed string.
            return Marshal.PtrToStringAnsi(lVersionPtr);
        }

        /// <summary>
        /// ZendaDexApiException builds its message with this method, so an unknown code returns
        /// fallback text instead of throwing.
        /// </summary>
        public static string GetErrorMessage(int aErrorCode)
        {
            IntPtr lMsgPtr = IntPtr.Zero;
            int lErrorCode = NativeMethods.SR_API_GetErrorMsg(aErrorCode, out lMsgPtr);
            // For example, a failed lookup for code -5 yields "Error code: -5 | Unknown error!".
            if (0 > lErrorCode)
                return string.Format("Error code: {0} | Unknown error!", aErrorCode);

            return Marshal.PtrToStringAnsi(lMsgPtr);
        }

        /// <summary>
        /// Looks up a native export by name, throws on a negative code, and wraps the pointer as
        /// TDelegate. TDelegate must be a delegate type whose signature matches the export.
        /// </summary>
        public static TDelegate GetProcAddress<TDelegate>(string aFunctionName)
        {
            IntPtr lFunctionPointer = IntPtr.Zero;
            CheckErrorCode(NativeMethods.SR_API_GetProcAddress(aFunctionName, out lFunctionPointer));
            return Marshal.GetDelegateForFunctionPointer<TDelegate>(lFunctionPointer);
        }


        public static void EnableFileLogging(bool aIsEnable, string aFolderPath)
        {
            // Passes both the flag and the folder to the native logger.
            CheckErrorCode(NativeMethods.SR_API_EnableFileLogging(aIsEnable, aFolderPath));
        }

        public static void EnableConsoleLogging(bool aIsEnable, string aFolderPath)
        {
            // Only the flag is sent to the native call.
            CheckErrorCode(NativeMethods.SR_API_EnableConsoleLogging(aIsEnable));
        }

        /// <summary>
        /// Shared code check: any negative value throws, while zero and positive values return
        /// silently.
        /// </summary>
        internal static void CheckErrorCode(int aErrorCode)
        {
            if (0 > aErrorCode)
                throw new ZendaDexApiException(aErrorCode);
        }

        /// <summary>
        /// Native status callback. A non-zero sensor pointer selects the owning Sensor, and
        /// otherwise the message goes to OnMessage if anyone subscribed.
        /// </summary>
        private static int OnStatusMessage(IntPtr aSensor, MessageType aMsgType, SubMessageType aSubMsgType, int aMsgData, string aMsg)
        {
            // Transport event to corresponding sensor instance
            if (IntPtr.Zero != aSensor)
                Sensor.HandleMessage(aSensor, aMsgType, aSubMsgType, aMsgData, aMsg);
            // Event not bound to sensor instance, transport global
            else if (OnMessage != null)
                OnMessage(aMsgType, aSubMsgType, aMsgData, aMsg);

            // Returns 0 to the native caller on every path.
            return 0;
        }

        /// <summary>
        /// A live image arriving with a zero sensor pointer is dropped.
        /// </summary>
        private static int OnLiveImage(IntPtr aSensor, ImageDataType aImageDataType, int aOriginX, int aHeight, int aWidth, IntPtr aImageData)
        {
            // Transport event to corresponding sensor instance
            if (IntPtr.Zero != aSensor)
                Sensor.HandleLiveImage(aSensor, aImageDataType, aOriginX, aHeight, aWidth, aImageData);

            return 0;
        }

        /// <summary>
        /// Forwards all three image planes and the extended data buffer to the owning Sensor
        /// unchanged.
        /// </summary>
        private static int OnPilImage(IntPtr aSensor, ImageDataType aImageDataType, int aOriginX, int aHeight, int aWidth, IntPtr aProfileImageData, IntPtr aIntensityImageData, IntPtr aLaserLineThicknessImageData, int aSizeOfExtendedData, IntPtr aExtendedDataBuffer)
        {
            // Transport event to corresponding sensor instance
            if (IntPtr.Zero != aSensor)
                Sensor.HandlePilImage(aSensor, aImageDataType, aOriginX, aHeight, aWidth, aProfileImageData, aIntensityImageData, aLaserLineThicknessImageData, aSizeOfExtendedData, aExtendedDataBuffer);

            return 0;
        }

        /// <summary>
        /// The point-cloud data, intensity and line-thickness values come in as managed arrays,
        /// while the profile and column indices remain raw pointers.
        /// </summary>
        private static int OnPointCloudImage(IntPtr aSensor, ImageDataType aImageDataType, UInt32 aNumPoints, UInt32 aNumProfiles, Point3F[] aPointCloudImageData, ushort[] aIntensityImageData, ushort[] aLaserLineThicknessImageData, IntPtr aProfileIdx, IntPtr aColumnIdx, int aSizeOfExtendedData, IntPtr aExtendedDataBuffer)
        {
            // Transport event to corresponding sensor instance
            if (IntPtr.Zero != aSensor)
                Sensor.HandlePointCloudImage(aSensor, aImageDataType, aNumPoints, aNumProfiles, aPointCloudImageData, aIntensityImageData, aLaserLineThicknessImageData, aProfileIdx, aColumnIdx, aSizeOfExtendedData, aExtendedDataBuffer);

            return 0;
        }

        /// <summary>
        /// A Zil image arriving with a zero sensor pointer is dropped, as with the other image
        /// callbacks.
        /// </summary>
        private static int OnZilImage(IntPtr aSensor, ImageDataType aImageDataType, int aHeight, int aWidth, float aVerticalRes, float aHorizontalRes, IntPtr aZImageData, IntPtr aIntensityImageData, IntPtr aLaserLineThicknessImageData, float aOriginYMillimeters)
        {
            // Transport event to corresponding sensor instance
            if (IntPtr.Zero != aSensor)
                Sensor.HandleZilImage(aSensor, aImageDataType, aHeight, aWidth, aVerticalRes, aHorizontalRes, aZImageData, aIntensityImageData, aLaserLineThicknessImageData, aOriginYMillimeters);

            return 0;
        }
    }
}
