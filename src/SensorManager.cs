/*
 * Keeps a fixed-size table that maps native camera indices to managed Sensor objects, with every
 * access locked on the array itself. Registration takes the first free slot and records its index
 * on the Sensor. Native callbacks find their Sensor by reading the camera index field at its
 * struct offset inside the native sensor record.
 */
using System;
using System.Runtime.InteropServices;

namespace ZendaDex.Api
{
    internal class ConstantValues
    {
        internal const int IPAdrSize = 17;

    }

    static class SensorManager
    {
        /// <summary>
        /// The slot position is the sensor's CameraIndex; the table size comes from Constants.
        /// </summary>
        private static Sensor[] sSensors = new Sensor[Constants.mMaxNumberOfSensors];
        /// <summary>
        /// The field offset is computed once from the SRSensor layout; the reads below use it on
        /// native records.
        /// </summary>
        private static int sCamIndexOffset = (int)Marshal.OffsetOf(typeof(SRSensor), "mCamIndex");

        private static int GetCameraIndex(IntPtr aSRSensorPtr)
        {
            if (IntPtr.Zero == aSRSensorPtr)
                return -1;

            // Reads the 32-bit camera index straight out of the native sensor record.
            return Marshal.ReadInt32(aSRSensorPtr, sCamIndexOffset);
        }

        internal static Sensor GetSensorFromSRSensorPtr(IntPtr aSRSensorPtr)
        {
            int lCamIndex = GetCameraIndex(aSRSensorPtr);
            // A zero pointer yields -1 and throws here, while an empty slot returns null.
            if (0 > lCamIndex)
                throw new Exception();

            Sensor lSensor = null;
            lock (sSensors)
            {
                lSensor = sSensors[lCamIndex];
            }

            return lSensor;
        }

        internal static void RegisterSensor(Sensor aSensor)
        {
            bool lSuccessful = false;
            lock (sSensors)
            {
                // First-free search: for example, with slots 0 and 2 occupied, the new sensor gets
                // index 1.
                for (int i = 0; sSensors.Length > i; i++)
                {
                    if (null == sSensors[i])
                    {
                        sSensors[i] = aSensor;
                        aSensor.CameraIndex = i;
                        lSuccessful = true;
                        break;
                    }
                }
            }

            // Reached only when every slot is occupied.
            if (!lSuccessful)   // Should never happen
                throw new ZendaDexApiException(ErrorCodes.ERR_SENSOR_NUMBER_OUT_OF_RANGE);
        }

        internal static Sensor GetSensorByCameraIndex(int aCameraIndex)
        {
            lock (sSensors)
            {
                // The index is not range-checked, so a value outside the table throws
                // IndexOutOfRangeException.
                return sSensors[aCameraIndex];
            }
        }

        internal static void UnregisterSensor(Sensor aSensor)
        {
            if (null == aSensor)
                throw new InvalidOperationException();

            // A negative index returns without taking the lock or touching the table.
            if (0 > aSensor.CameraIndex)
                return;     // Never registered: a Sensor that never connected

            lock (sSensors)
            {
                sSensors[aSensor.CameraIndex] = null;
            }
        }

    }
}
