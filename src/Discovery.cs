using System;
using System.Collections.Generic;
using System.Runtime.ConstrainedExecution;

namespace ZendaDex.Api
{
    /// <summary>
    /// Handling class for discovery of sensors
    /// </summary>
    public static class Discovery
    {
        /// <summary>
        /// Event handler interface called on event
        /// </summary>
        /// <param name="aEventType">Type of discovery event</param>
        /// <param name="aSensorInfo">Detected sensor infomration</param>
        public delegate void OnDiscoveryEventDelegate(DiscoveryEventType aEventType, DetectedSensor aSensorInfo);
        /// <summary>
        /// Event transporting status of discovery
        /// </summary>
        /// <param name="aEventType">Type of discovery event</param>
        /// <param name="aSensorInfo">Detected sensor infomration</param>
        public static event OnDiscoveryEventDelegate OnDiscoveryEvent;

        /// <summary>
        /// Keeps the native port setting and mPorts changing together.
        /// </summary>
        private static object mPortsLock = new object();
        private static UInt16[] mPorts = new UInt16[] { Sensor.DefaultPort };

        /// <summary>
        /// Set in which ports sensors will be searched, default is the sensor default port
        /// </summary>
        /// <param name="aPorts">Ports on which sensors will be searched</param>
        public static void SetPorts(UInt16[] aPorts)
        {
            lock (mPortsLock)
            {
                int lErrorCode = NativeMethods.SR_API_Discovery_SetPorts(aPorts, (uint)aPorts.Length);
                if (0 > lErrorCode)
                    throw new ZendaDexApiException(lErrorCode);

                // Assigned only after the native call succeeds, so a failure leaves the previous
                // list in place.
                mPorts = aPorts;
            }
        }

        /// <summary>
        /// Get the current port list of searchable ports
        /// </summary>
        /// <returns>Ports on which sensors will be searched</returns>
        public static UInt16[] GetPorts()
        {
            lock (mPortsLock)
            {
                // Returns the same array instance that was passed to SetPorts, not a copy.
                return mPorts;
            }
        }

        /// <summary>
        /// Get the current list of all detected sensors
        /// </summary>
        /// <returns>List of detected sensors</returns>
        public static DetectedSensorList GetDetectedSensorList()
        {
            DetectedSensorList lResult;
            // The result owns a native list and releases it when disposed or finalized, so callers
            // should dispose it.
            int lErrorCode = NativeMethods.SR_API_Discovery_GetDetectedSensorList(out lResult);
            if (0 > lErrorCode)
                throw new ZendaDexApiException(lErrorCode);

            return lResult;
        }

        /// <summary>
        /// Held in a static field so the garbage collector cannot collect the delegate while native
        /// code still holds its function pointer.
        /// </summary>
        private static DiscoveryDelegate sDiscoveryDelegate = new DiscoveryDelegate(DiscoveryEventHandler);

        internal static int Initialize()
        {
            // ZendaDex API internal use only!
            return NativeMethods.SR_API_Discovery_SetCallback(sDiscoveryDelegate, IntPtr.Zero);
        }

        private static void DiscoveryEventHandler(DiscoveryEventType aEventType, IntPtr aSensorInfoPtr, IntPtr aUserObject)
        {
            DetectedSensor lSensorInfo = new DetectedSensor(aSensorInfoPtr, true);

            // ZendaDex API internal use only!
            OnDiscoveryEvent?.Invoke(aEventType, lSensorInfo);
        }
    }
}
