/*
 * Wraps native handles for sensors found by discovery and for the list that holds them. Each
 * DetectedSensor property calls a native getter on every read, copying ANSI text and parsing
 * addresses, so nothing is cached there. DetectedSensorList reads its size from the native list
 * once and keeps it. It fetches items through the native GetItem call and frees its handle through
 * the native release call when disposed or finalized. Its enumerator walks indices through the
 * list's indexer.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Net;
using System.Runtime.ConstrainedExecution;

namespace ZendaDex.Api
{
    public class DetectedSensor : SafeHandle
    {
        /// <summary>
        /// Every property reads live from the native handle on each access.
        /// </summary>
        public string ModelName => GetModelName();
        public string SerialNumber => GetSerialNumber();
        public string MACAddress => GetMACAddress();
        public IPAddress IPAddress => GetIPAddress();
        public int Port => GetPort();
        public IPEndPoint IPEndPoint => GetIPEndPoint();
        public IPAddress SubnetMask => GetSubnetMask();
        public IPAddress Gateway => GetGateway();

        public DetectedSensor() : this(true) { }

        public DetectedSensor(bool aOwnsHandle) : base(IntPtr.Zero, aOwnsHandle) { }

        /// <summary>
        /// The handle is set after the base constructor runs, so IsInvalid reflects it immediately.
        /// </summary>
        public DetectedSensor(IntPtr aHandle, bool aOwnsHandle) : this(aOwnsHandle) { SetHandle(aHandle); }

        /// <summary>
        /// A zero handle counts as invalid, so SafeHandle skips ReleaseHandle for it.
        /// </summary>
        public override bool IsInvalid => (IntPtr.Zero == handle);

        [ReliabilityContract(Consistency.WillNotCorruptState, Cer.MayFail)]
        protected override bool ReleaseHandle()
        {
            // Any non-zero handle is reported as released, and no native function is called.
            bool lSuccess = false;

            if (!IsInvalid)
            {
                lSuccess = true;
            }

            return lSuccess;
        }

        private string GetModelName() { return GetStringValue(NativeMethods.SR_API_DetectedSensor_GetModelName); }
        private string GetSerialNumber() { return GetStringValue(NativeMethods.SR_API_DetectedSensor_GetSerialNumber); }
        private string GetMACAddress() { return GetStringValue(NativeMethods.SR_API_DetectedSensor_GetMACAddress); }
        /// <summary>
        /// A null native pointer becomes a null string, so Parse throws ArgumentNullException; text
        /// that is not an address throws FormatException.
        /// </summary>
        private IPAddress GetIPAddress() { return IPAddress.Parse(GetStringValue(NativeMethods.SR_API_DetectedSensor_GetIpAddress)); }
        private int GetPort() { return NativeMethods.SR_API_DetectedSensor_GetPort(this); }
        private IPEndPoint GetIPEndPoint()
        {
            // Makes two separate native reads, one for the address and one for the port.
            IPAddress lIPAddress = GetIPAddress();
            int lPort = GetPort();
            return new IPEndPoint(lIPAddress, lPort);
        }
        private IPAddress GetSubnetMask() { return IPAddress.Parse(GetStringValue(NativeMethods.SR_API_DetectedSensor_GetSubnetMask)); }
        private IPAddress GetGateway() { return IPAddress.Parse(GetStringValue(NativeMethods.SR_API_DetectedSensor_GetGateway)); }

        /// <summary>
        /// Passes this handle to the given native getter and copies the returned ANSI text.
        /// </summary>
        private string GetStringValue(Func<DetectedSensor, IntPtr> aFunction) { return Marshal.PtrToStringAnsi(aFunction(this)); }
    }

    public class DetectedSensorList : SafeHandle, IEnumerable
    {
        /// <summary>
        /// A value of -1 means the size has not been fetched yet. After the first Length read, the
        /// cached size is used even if the native list changes.
        /// </summary>
        private int mItemCount = -1;

        public DetectedSensor this[int aIndex] => GetItem(aIndex);
        public int Length => GetItemCount();

        public DetectedSensorList() : this(true) { }

        public DetectedSensorList(bool aOwnsHandle) : base(IntPtr.Zero, aOwnsHandle) { }

        public DetectedSensorList(IntPtr aHandle, bool aOwnsHandle) : this(aOwnsHandle) { SetHandle(aHandle); }

        public override bool IsInvalid => (IntPtr.Zero == handle);

        [ReliabilityContract(Consistency.WillNotCorruptState, Cer.MayFail)]
        protected override bool ReleaseHandle()
        {
            bool lSuccess = false;

            if (!IsInvalid)
            {
                // Frees the native list. A negative code makes ReleaseHandle return false, which
                // SafeHandle treats as a failed release.
                int lErrorCode = NativeMethods.SR_API_DetectedSensorList_Release(handle);
                lSuccess = (0 <= lErrorCode);
            }

            return lSuccess;
        }

        private int GetItemCount()
        {
            if (0 > mItemCount)
                mItemCount = (int)NativeMethods.SR_API_DetectedSensorList_GetSize(this);

            return mItemCount;
        }

        /// <summary>
        /// Only negative indices are rejected here; any other index goes to the native call as a
        /// uint.
        /// </summary>
        public DetectedSensor GetItem(int aIndex)
        {
            if (0 > aIndex)
                throw new IndexOutOfRangeException();

            return NativeMethods.SR_API_DetectedSensorList_GetItem(this, (uint)aIndex);
        }

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        /// <summary>
        /// foreach binds to this strongly typed overload rather than the interface method.
        /// </summary>
        public DetectedSensorEnum GetEnumerator() => new DetectedSensorEnum(this);
        #endregion

        public class DetectedSensorEnum : IEnumerator
        {
            public DetectedSensorList mDetectedSensorList;
            /// <summary>
            /// Starts at -1, so the first MoveNext lands on index 0.
            /// </summary>
            private int mPosition = -1;

            #region IEnumerator Members
            public DetectedSensorEnum(DetectedSensorList aDetectedSensorList) { mDetectedSensorList = aDetectedSensorList; }

            /// <summary>
            /// Move index to next element
            /// </summary>
            /// <returns>True => Successful, False => End reached</returns>
            public bool MoveNext()
            {
                ++mPosition;
                // For example, with a Length of 2, the calls return true, true and then false as
                // the position moves to 0, 1 and 2.
                return mDetectedSensorList.Length > mPosition;
            }

            /// <summary>
            /// Re-initialze index to start position
            /// </summary>
            public void Reset() => mPosition = -1;

            /// <summary>
            /// Unlike the typed Current, this passes indexer exceptions through unchanged.
            /// </summary>
            object IEnumerator.Current => mDetectedSensorList[mPosition];

            public DetectedSensor Current
            {
                get
                {
                    // A negative position, before the first MoveNext or after Reset, raises
                    // IndexOutOfRangeException in GetItem, which is reported as
                    // InvalidOperationException.
                    try { return mDetectedSensorList[mPosition]; }
                    catch (IndexOutOfRangeException) { throw new InvalidOperationException(); }
                }
            }
            #endregion
        }
    }
}
