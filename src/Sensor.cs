using System;
using System.Diagnostics.CodeAnalysis;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using System.Reflection;

namespace ZendaDex.Api
{
    /// <summary>
    /// This class represents a sensor device.
    /// </summary>
    public class Sensor : IDisposable
    {
        #region protected Members

        /// <summary>
        /// Holds the the actual sensor index
        /// </summary>
        private int mSensorIndex = -1;

        /// <summary>
        /// Created by Connect and disposed by Dispose(true). It is null until the first Connect.
        /// </summary>
        internal SRSensorSafeHandle mSensorSafeHandle;
        private bool mHasCleanedUp = false;
        /// <summary>
        /// Set once a connect succeeds, or when the device reports the connection. It is never
        /// cleared, and CheckHandle uses it as the connected precondition.
        /// </summary>
        private bool mHasConnected = false;
        /// <summary>
        /// Follows the live link state reported by the device. It becomes false on connection loss
        /// while mHasConnected stays true.
        /// </summary>
        private bool mIsConnectionEstablished = false;

        /// <summary>
        /// Holds the temperature sensors of the sensor.
        /// </summary>
        private TemperatureSensorCollection mTemperatureSensors;

        /// <summary>
        /// Manages static information.
        /// </summary>
        private StaticInformation mStaticInformation = new StaticInformation();   // static information

        #endregion protected Members

        /// <summary>
        /// Initializes a new instance of the Sensor class with an internal default
        /// initializer.
        /// </summary>
        public Sensor()
        {
            // The collection gets a reference to this sensor, and its entries reach the device
            // through it.
            mTemperatureSensors = new TemperatureSensorCollection(this);
        }

        #region Standard Implementation

        /// <summary>
        /// Initializes a new instance of the Sensor class that cleans up native resources when garbage collection disposes
        /// this instance.
        /// </summary>
        ~Sensor()
        {
            // Finalizer path: only unregistering runs here. The safe handle is left to its own
            // finalization.
            Dispose(false);
        }

        /// <summary>
        /// Tasks to be done for dispose
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // The finalizer is suppressed because Dispose(true) has already unregistered the
            // sensor and released the handle.
            GC.SuppressFinalize(this);
        }

        #endregion


        /// <summary>
        /// Runs at most once per instance, guarded by mHasCleanedUp. Unregistering happens on both
        /// the Dispose and the finalizer path, so callbacks for this index stop finding the
        /// instance. On the Dispose path a sensor still connected is first disconnected from the
        /// native library, which would otherwise keep calling back with the freed pointer, and the
        /// safe handle is disposed; on the finalizer path the SafeHandle is left to its own
        /// finalization.
        /// </summary>
        protected virtual void Dispose(bool aIsDisposing)
        {
            if (!mHasCleanedUp)
            {
                // disconnect before unregistering, so OnDisconnected still reaches this instance;
                // the result is not checked, as a failure must not stop the dispose
                if (aIsDisposing && mIsConnectionEstablished)
                    NativeMethods.SR_API_DisconnectSensor(mSensorSafeHandle);

                // unregister
                SensorManager.UnregisterSensor(this);

                // cleanup
                if (aIsDisposing && null != mSensorSafeHandle && !mSensorSafeHandle.IsInvalid)
                {
                    mSensorSafeHandle.Dispose();
                }

                // Set even when no handle was ever created, so a later Connect or any Handle
                // access throws ObjectDisposedException.
                mHasCleanedUp = true;
            }
        }

        /// <summary>
        /// Initialize
        /// </summary>
        private void Initialize()
        {
        }



        #region Information properties

        /// <summary>
        /// Gets the model name of sensor.
        /// </summary>
        public string ModelName
        {
            get { return GetOptional(ref mStaticInformation.mModelName, GetModelName); }
        }

        /// <summary>
        /// Gets the part number of sensor.
        /// </summary>
        public string PartNumber
        {
            get { return GetOptional(ref mStaticInformation.mPartNumber, GetPartNumber); }
        }

        /// <summary>
        /// Gets the part number revision of sensor.
        /// </summary>
        public ushort PartNumberRevision
        {
            get { return GetOptional(ref mStaticInformation.mPartNumberRevision, GetPartNumberRevision); }
        }

        /// <summary>
        /// Gets the serial number of sensor.
        /// </summary>
        public string SerialNumber
        {
            get { return GetOptional(ref mStaticInformation.mSerialNumber, GetSerialNumber); }
        }

        /// <summary>
        /// Gets the firmware version of sensor.
        /// </summary>
        public string FirmwareVersion
        {
            get { return GetOptional(ref mStaticInformation.mFirmwareVersion, GetFirmwareVersion); }
        }

        /// <summary>
        /// Gets the origin of sensor.
        /// </summary>
        public Point2I Origin
        {
            get { return GetOptional(ref mStaticInformation.mOrigin, GetOrigin); }
        }

        /// <summary>
        /// Gets the granularity of sensor.
        /// </summary>
        public Size2I Granularity
        {
            get { return GetOptional(ref mStaticInformation.mGranularity, GetGranularity); }
        }

        /// <summary>
        /// Gets the maximum dimensions of sensor.
        /// </summary>
        public Size2I MaxDimensions
        {
            get { return GetOptional(ref mStaticInformation.mMaxDimensions, GetMaxDimensions); }
        }

        /// <summary>
        /// Both fields are filled directly as out arguments of one native call.
        /// </summary>
        private struct ExposureTimeRange
        {
            public double mMinValueInUS;
            public double mMaxValueInUS;
        }

        /// <summary>
        /// Gets the minimum exposure time of sensor in micro seconds.
        /// </summary>
        public double MinExposureTimeInMicroSeconds
        {
            get
            {
                // Minimum and maximum share one cache slot filled by a single native call. Reading
                // either property fetches both.
                ExposureTimeRange exposureTimeRange = GetOptional(ref mStaticInformation.mExposureDurationRange, GetExposureDurationRange);
                return exposureTimeRange.mMinValueInUS;
            }
        }

        /// <summary>
        /// Gets the maximum exposure time of sensor in micro seconds.
        /// </summary>
        public double MaxExposureTimeInMicroSeconds
        {
            get
            {
                ExposureTimeRange exposureTimeRange = GetOptional(ref mStaticInformation.mExposureDurationRange, GetExposureDurationRange);
                return exposureTimeRange.mMaxValueInUS;
            }
        }

        /// <summary>
        /// Gets the timestamp period of sensor.
        /// </summary>
        public ulong TimestampPeriod
        {
            get { return GetOptional(ref mStaticInformation.mTimestampPeriod, GetMetaDataTimeStampPeriod); }
        }

        /// <summary>
        /// Gets the property if connection has been established.
        /// </summary>
        public bool IsConnectionEstablished
        {
            get
            {
                return mIsConnectionEstablished;
            }
        }

        /// <summary>
        /// Gets the native sensor handle.
        /// </summary>
        public SRSensorSafeHandle Handle
        {
            get
            {
                // Throws before returning, so no native function ever receives a handle of a
                // disposed or never-connected sensor.
                CheckHandle();
                return mSensorSafeHandle;
            }
        }

        #endregion members


        #region Temperature Sensor
        /// <summary>
        /// Holds the internal temperature logging delegate
        /// </summary>
        private TemperatureDataLoggingDelegate mTemperatureDataLoggingDelegate = new TemperatureDataLoggingDelegate(HandleTemperatureDataLogging);

        /// <summary>
        /// Holds the user callback and user data of the temperature logging
        /// </summary>
        private TemperatureDataLogging mTemperatureDataLogging = new TemperatureDataLogging();

        /// <summary>
        /// Gets the names and values of all the existing temperature sensors of sensor.
        /// </summary>
        public TemperatureSensorCollection TemperatureSensors
        {
            get { return mTemperatureSensors; }
        }

        /// <summary>
        /// Class representing the temperature logging delgate
        /// </summary>
        private class TemperatureDataLogging
        {
            public OnTemperatureDataLoggingDelegate mCallback;
            public object mUserData;
            public object mLock = new object();
        }

        #endregion Temperature Sensor

        #region CameraIndex

        /// <summary>
        /// Holds the sensor device index
        /// </summary>
        internal int CameraIndex { get => mSensorIndex; set => mSensorIndex = value; }

        #endregion CameraIndex

        #region Sensor Connection

        /// <summary>
        /// These static fields are public and mutable. DefaultIPEndPoint is built once from the
        /// address and port at type initialisation, so reassigning either of those later does not
        /// change it.
        /// </summary>
        public static IPAddress DefaultIPAddress = IPAddress.Parse("192.168.178.200");
        public static UInt16 DefaultPort = 40;
        public static IPEndPoint DefaultIPEndPoint = new IPEndPoint(DefaultIPAddress, DefaultPort);

        /// <summary>
        /// Connects the ZendaDex smart sensor with the specified ip address and port.
        /// </summary>
        /// <param name="aIpEndPoint">The ip end point.</param>
        /// <param name="aTimeout">The sensor server connection timeout.</param>
        public void Connect(IPEndPoint aIpEndPoint, TimeSpan aTimeout)
        {
            // Connecting after Dispose or Disconnect is refused, because the handle and the
            // registration are already gone.
            if (mHasCleanedUp)
                throw new ObjectDisposedException(GetType().FullName);

            // test params
            if (null == aIpEndPoint)
                throw new ArgumentNullException(nameof(aIpEndPoint));
            // Mirrors IPEndPoint's own port range of 0 to 65535.
            if (IPEndPoint.MinPort > aIpEndPoint.Port || IPEndPoint.MaxPort < aIpEndPoint.Port)
                throw new ArgumentOutOfRangeException("aIpEndPoint.Port");

            // A Sensor connects at most once. Disconnect disposes the instance, so a reconnect
            // needs a new Sensor.
            if (mHasConnected)
                throw new ZendaDexApiException(ErrorCodes.ERR_SENSOR_ALREADY_CONNECTED);

            // a failed earlier attempt left its registration and handle; release both first
            SensorManager.UnregisterSensor(this);
            mSensorSafeHandle?.Dispose();

            // connect the handle and register sensor
            SensorManager.RegisterSensor(this);

            // CamIndex is copied from mSensorIndex after RegisterSensor has run. Native callbacks
            // are mapped back to this instance through that index, so RegisterSensor must stay
            // before this assignment.
            mSensorSafeHandle = new SRSensorSafeHandle();

            mSensorSafeHandle.CamIndex = mSensorIndex;
            mSensorSafeHandle.IpAddress = aIpEndPoint.Address.ToString();
            mSensorSafeHandle.Port = aIpEndPoint.Port;
            mSensorSafeHandle.Sensor = this;

            // The timeout is rounded up to whole seconds: 1.2 s becomes 2, 0.5 s becomes 1, and
            // zero stays 0.
            int timeoutInSeconds = (int)(Math.Ceiling(aTimeout.TotalSeconds));
            ApiManager.CheckErrorCode(NativeMethods.SR_API_ConnectSensor(mSensorSafeHandle, timeoutInSeconds));

            // Set only after the native connect returns success. A throwing CheckErrorCode leaves
            // it false.
            mHasConnected = true;
        }

        #endregion Sensor Connection

        #region Service Methods

        /// <summary>
        /// Disconnects the smart sensor from the server.
        /// </summary>
        public void Disconnect()
        {
            // The native disconnect is attempted first. The finally disposes the instance even if
            // that call throws, or if Handle throws because the sensor is not connected or is
            // already disposed.
            try
            {
                ApiManager.CheckErrorCode(NativeMethods.SR_API_DisconnectSensor(Handle));
            }
            finally
            {
                Dispose();
            }
        }

        /// <summary>
        /// Sets the ROI.
        /// </summary>
        /// <param name="aOriginX">The origin x.</param>
        /// <param name="aWidth">Width.</param>
        /// <param name="aOriginY">The origin y.</param>
        /// <param name="aHeight">Height.</param>
        /// <exception cref="ZendaDexApiException">Thrown when a ZendaDex API error condition occurs.</exception>
        [Obsolete("Deprecated as of release 6.0.11, use SetRegion() instead.")]
        public void SetROI(int aOriginX, int aWidth, int aOriginY, int aHeight)
        {
            ApiManager.CheckErrorCode(NativeMethods.SR_API_SetROI(Handle, aOriginX, aWidth, aOriginY, aHeight));
        }

        /// <summary>
        /// Gets the ROI.
        /// </summary>
        /// <param name="aOutOriginX">The origin x.</param>
        /// <param name="aOutWidth">Width.</param>
        /// <param name="aOutOriginY">The origin y.</param>
        /// <param name="aOutHeight">Height.</param>
        [Obsolete("Deprecated as of release 6.0.11, use GetRegion() instead.")]
        public void GetROI(out int aOutOriginX, out int aOutWidth, out int aOutOriginY, out int aOutHeight)
        {
            ApiManager.CheckErrorCode(NativeMethods.SR_API_GetROI(Handle, out aOutOriginX, out aOutWidth, out aOutOriginY, out aOutHeight));
        }

        /// <summary>
        /// Gets the maximum number of hardware regions of sensor.
        /// </summary>
        /// <returns>The maximum number of hardware regions of sensor.</returns>
        public UInt32 GetMaxNumberOfRegions()
        {
            UInt32 numberOfRegions = 0;

            ApiManager.CheckErrorCode(NativeMethods.SR_API_GetMaxNumberOfRegions(Handle, out numberOfRegions));

            return numberOfRegions;
        }

        /// <summary>
        /// Sets region of sensor.
        /// </summary>
        /// <param name="aRegionIndex">Index of the region.</param>
        /// <param name="aOriginX">The origin x.</param>
        /// <param name="aWidth">Width.</param>
        /// <param name="aOriginY">The origin y.</param>
        /// <param name="aHeight">Height.</param>
        public void SetRegion(UInt32 aRegionIndex,
                              Int32 aOriginX,
                              Int32 aWidth,
                              Int32 aOriginY,
                              Int32 aHeight)
        {
            ApiManager.CheckErrorCode(NativeMethods.SR_API_SetRegion(Handle, aRegionIndex, aOriginX, aWidth, aOriginY, aHeight));
        }

        /// <summary>
        /// Gets region of sensor.
        /// </summary>
        /// <param name="aRegionIndex">Index of the region.</param>
        /// <param name="aOutOriginX">The origin x.</param>
        /// <param name="aOutWidth">Width.</param>
        /// <param name="aOutOriginY">The origin y.</param>
        /// <param name="aOutHeight">Height.</param>
        public void GetRegion(UInt32 aRegionIndex,
                              out Int32 aOutOriginX,
                              out Int32 aOutWidth,
                              out Int32 aOutOriginY,
                              out Int32 aOutHeight)
        {
            ApiManager.CheckErrorCode(NativeMethods.SR_API_GetRegion(Handle, aRegionIndex, out aOutOriginX, out aOutWidth, out aOutOriginY, out aOutHeight));
        }

        /// <summary>
        /// Enables or disables the region indicated by the region index in case of multi-region. This happens across all exposure blocks at once.
        /// The region number to enable must be less than maximum number of regions.
        /// The default value is: the first region enabled with a valid rectangle (64px wide and 32px high).
        /// </summary>
        /// <param name="aRegionIndex">Index of the region.</param>
        /// <param name="aEnable">If true enable the region, otherwise disable the region.</param>
        public void EnableRegion(UInt32 aRegionIndex, bool aEnable)
        {
            ApiManager.CheckErrorCode(NativeMethods.SR_API_EnableRegion(Handle, aRegionIndex, aEnable));
        }

        /// <summary>
        /// Analyses if the region indicated by the region index in case of multi-region is enabled or disabled.
        /// </summary>
        /// <param name="aRegionIndex">Index of the region.</param>
        /// <returns>True if region is enabled, otherwise false.</returns>
        public bool IsRegionEnabled(UInt32 aRegionIndex)
        {
            bool isEnabled = false;

            ApiManager.CheckErrorCode(NativeMethods.SR_API_IsRegionEnabled(Handle, aRegionIndex, out isEnabled));

            return isEnabled;
        }

        private void GetGranularity(out int aOutGranularityX, out int aOutGranularityY)
        {
            ApiManager.CheckErrorCode(NativeMethods.SR_API_GetSensorGranularity(Handle, out aOutGranularityX, out aOutGranularityY));
        }

        private Size2I GetGranularity()
        {
            int granularityX = 0;
            int granularityY = 0;

            GetGranularity(out granularityX, out granularityY);

            // Granularity arrives as int and is stored as unsigned in Size2I.
            return new Size2I((uint)granularityX, (uint)granularityY);
        }

        private void GetMaxDimensions(out int aOutMaxWidth, out int aOutMaxHeight)
        {
            ApiManager.CheckErrorCode(NativeMethods.SR_API_GetSensorMaxDimensions(Handle, out aOutMaxWidth, out aOutMaxHeight));
        }

        private Size2I GetMaxDimensions()
        {
            int maxWidth = 0;
            int maxHeight = 0;

            GetMaxDimensions(out maxWidth, out maxHeight);

            // Maximum dimensions arrive as int and are stored as unsigned in Size2I.
            return new Size2I((uint)maxWidth, (uint)maxHeight);
        }

        private void GetOrigin(out int aOutOriginX, out int aOutOriginY)
        {
            ApiManager.CheckErrorCode(NativeMethods.SR_API_GetSensorOrigin(Handle, out aOutOriginX, out aOutOriginY));
        }

        private Point2I GetOrigin()
        {
            int originX = 0;
            int originY = 0;

            GetOrigin(out originX, out originY);

            return new Point2I(originX, originY);
        }

        /// <summary>
        /// Sets the horizontal binning.
        /// </summary>
        /// <param name="aBinningMode">The binning mode.</param>
        public void SetHorizontalBinning(BinningMode aBinningMode)
        {
            ApiManager.CheckErrorCode(NativeMethods.SR_API_SetHorizontalBinning(Handle, aBinningMode));
        }

        /// <summary>
        /// Gets the horizontal binning.
        /// </summary>
        /// <returns>The filter mode.</returns>
        public BinningMode GetHorizontalBinning()
        {
            BinningMode binningMode = BinningMode.Off;

            ApiManager.CheckErrorCode(NativeMethods.SR_API_GetHorizontalBinning(Handle, out binningMode));

            return binningMode;
        }

        /// <summary>
        /// Sets the vertical binning.
        /// </summary>
        /// <param name="aBinningMode">The binning mode.</param>
        public void SetVerticalBinning(BinningMode aBinningMode)
        {
            ApiManager.CheckErrorCode(NativeMethods.SR_API_SetVerticalBinning(Handle, aBinningMode));
        }

        /// <summary>
        /// Gets the vertical binning.
        /// </summary>
        /// <returns>The filter mode.</returns>
        public BinningMode GetVerticalBinning()
        {
            BinningMode binningMode = BinningMode.Off;

            ApiManager.CheckErrorCode(NativeMethods.SR_API_GetVerticalBinning(Handle, out binningMode));

            return binningMode;
        }

        #region SmartXpress

        /// <summary>
        /// Enables or disables the sensor's SmartXpress algorithm.
        /// </summary>
        /// <param name="aIsEnable">If true enable the sensor's SmartXpress algorithm, otherwise disable it.</param>
        public void SetSmartXpress(bool aIsEnable)
        {
            ApiManager.CheckErrorCode(NativeMethods.SR_API_SetSmartXpress(Handle, aIsEnable));
        }

        /// <summary>
        /// Gets the state of the sensor's SmartXpress.
        /// </summary>
        /// <returns>True if SmartXpress algorithm is enabled, otherwise false.</returns>
        public bool GetSmartXpress()
        {
            bool isEnabled = false;

            ApiManager.CheckErrorCode(NativeMethods.SR_API_GetSmartXpress(Handle, out isEnabled));

            return isEnabled;
        }

        /// <summary>
        /// Sets the sensor's SmartXpress configuration file path.
        /// </summary>
        /// <param name="aConfigurationFilePath">The configuration file path.</param>
        public void SetSmartXpressConfiguration(string aConfigurationFilePath)
        {
            ApiManager.CheckErrorCode(NativeMethods.SR_API_SetSmartXpressConfiguration(Handle, aConfigurationFilePath));
        }

        /// <summary>
        /// Gets the sensor's SmartXpress configuration file path.
        /// </summary>
        /// <returns>The configuration file path.</returns>
        public string GetSmartXpressConfiguration()
        {
            // The capacity passed to native code must match the StringBuilder capacity. Change
            // both together.
            int fileNameSize = 260;
            StringBuilder fileNameBuilder = new StringBuilder(fileNameSize);

            ApiManager.CheckErrorCode(NativeMethods.SR_API_GetSmartXpressConfiguration(Handle, fileNameBuilder, (uint)fileNameSize));

            return fileNameBuilder.ToString();
        }

        /// <summary>
        /// Gets the sensor's SmartXpress number of regions.
        /// </summary>
        /// <returns>The SmartXpress number of regions.</returns>
        public UInt32 GetSmartXpressNumberOfRegions()
        {
            UInt32 numberOfRegions = 0;

            ApiManager.CheckErrorCode(NativeMethods.SR_API_GetSmartXpressNumberOfRegions(Handle, out numberOfRegions));

            return numberOfRegions;
        }

        /// <summary>
        /// Gets the the sensor's SmartXpress region.
        /// </summary>
        /// <param name="aRegionIndex">Index of the region.</param>
        /// <param name="aOutOriginX">The origin x.</param>
        /// <param name="aOutWidth">Width.</param>
        /// <param name="aOutOriginY">The origin y.</param>
        /// <param name="aOutHeight">Height.</param>
        public void GetSmartXpressRegion(UInt32 aRegionIndex,
                                        out Int32 aOutOriginX,
                                        out Int32 aOutWidth,
                                        out Int32 aOutOriginY,
                                        out Int32 aOutHeight)
        {
            ApiManager.CheckErrorCode(NativeMethods.SR_API_GetSmartXpressRegion(Handle, aRegionIndex, out aOutOriginX, out aOutWidth, out aOutOriginY, out aOutHeight));
        }

        #endregion SmartXpress

        #region SmartXtract
        /// <summary>
        /// Enables or disables the sensor's SmartXtract image pipeline which consists of
        /// SmartXpress, SmartXact and SmartXtract.
        /// </summary>
        /// <param name="aIsEnable">If true enable the sensor's SmartXtract algorithm, otherwise disable it.</param>
        public void EnableSmartXtract(bool aIsEnable)
        {
            ApiManager.CheckErrorCode(NativeMethods.SR_API_EnableSmartXtract(Handle, aIsEnable));
        }

        /// <summary>
        /// Detects if sensor's SmartXtract is enabled.
        /// </summary>
        /// <returns>True if SmartXtract algorithm is enabled, otherwise false.</returns>
        public Boolean IsSmartXtractEnabled()
        {
            Boolean isEnabled;

            ApiManager.CheckErrorCode(NativeMethods.SR_API_IsEnabledSmartXtract(Handle, out isEnabled));

            return isEnabled;
        }

        /// <summary>
        /// Automatically archives 3D data as data files with "xdat" extension into image directory.
        /// </summary>
        /// <param name="aFilename"> Filename excluding the extension of desired file.</param>
        public void ArchiveSmartXtractData(string aFilename)
        {
            ApiManager.CheckErrorCode(NativeMethods.SR_API_ArchiveSmartXtractData(Handle, aFilename));
        }

        /// <summary>
        /// Disables automatically archives 3D data.
        /// </summary>
        public void DisableArchiveSmartXtractData()
        {
            ApiManager.CheckErrorCode(NativeMethods.SR_API_DisableArchiveSmartXtractData(Handle));
        }

        /// <summary>
        /// Sets the sensor's SmartXtract preset.
        /// </summary>
        /// <param name="aSmartXtractPresetFilename">The SmartXtract preset filename.</param>
        public void SetSmartXtractPreset(string aSmartXtractPresetFilename)
        {
            ApiManager.CheckErrorCode(NativeMethods.SR_API_SetSmartXtractPreset(Handle, aSmartXtractPresetFilename));
        }

        /// <summary>
        /// Gets the sensor's SmartXtract preset.
        /// </summary>
        /// <returns>The SmartXtract preset filename or null if no preset is set.</returns>
        public string GetSmartXtractPreset()
        {
            string smartXtractPreset = null;

            UInt32 bufferSize = 0;
            // First, get required size needed
            int error = NativeMethods.SR_API_GetSmartXtractPreset(Handle, null, ref bufferSize);
            // The first call passes a null buffer to learn the needed size. Error code -20 from
            // that call is taken to mean a preset exists and bufferSize now holds its length. Any
            // other code, success included, goes through CheckErrorCode, and if that does not
            // throw the method returns null.
            if (ErrorCodes.ERR_SR_API_BUFFER_OVERFLOW == error)
            {
                // Capacity comes from the size reported by the first call. The same value goes
                // back by reference on the second call.
                StringBuilder builder = new StringBuilder((int)bufferSize);
                // A preset has been set previously, get it
                ApiManager.CheckErrorCode(NativeMethods.SR_API_GetSmartXtractPreset(Handle, builder, ref bufferSize));
                smartXtractPreset = builder.ToString();
            }
            else
            {
                // Some other reason - let's call it
                ApiManager.CheckErrorCode(error);
            }

            return smartXtractPreset;
        }

        public void SetSmartXtract3DDataGenerationMode(DataGeneration3DModeType aMode)
        {
            ApiManager.CheckErrorCode(NativeMethods.SR_API_SetSmartXtract3DDataGenerationMode(Handle, aMode));
        }

        public DataGeneration3DModeType GetSmartXtract3DDataGenerationMode()
        {
            DataGeneration3DModeType  mode = DataGeneration3DModeType.Unknown;
            ApiManager.CheckErrorCode(NativeMethods.SR_API_GetSmartXtract3DDataGenerationMode(Handle, out mode));
            return mode;
        }

        /// <summary>
        /// Sets and uses SmartXtract algorithm
        /// </summary>
        /// <param name="aAlgorithmType">AlgorithmType to be used</param>
        public void SetSmartXtractAlgorithm(SmartXtractAlgorithmType aAlgorithmType)
        {
            ApiManager.CheckErrorCode(NativeMethods.SR_API_SetSmartXtractAlgorithm(Handle, aAlgorithmType));
        }

        /// <summary>
        /// Gets used SmartXtract algorithm type.
        /// </summary>
        /// <returns>Currently used SmartXtract algorithm.</returns>
        public SmartXtractAlgorithmType GetSmartXtractAlgorithm()
        {
            SmartXtractAlgorithmType  algorithm = SmartXtractAlgorithmType.Unknown;
            ApiManager.CheckErrorCode(NativeMethods.SR_API_GetSmartXtractAlgorithm(Handle, out algorithm));
            return algorithm;
        }

        public void SetSmartXactMode(SmartXactModeType aMode)
        {
            // The mode crosses the native boundary as a plain Int32.
            ApiManager.CheckErrorCode(NativeMethods.SR_API_SetSmartXactMode(Handle, (Int32)aMode));
        }

        public SmartXactModeType GetSmartXactMode()
        {
            Int32 mode = 0;
            ApiManager.CheckErrorCode(NativeMethods.SR_API_GetSmartXactMode(Handle, out mode));
            // A value returned by the device that is not declared in SmartXactModeType is still
            // cast and returned as is.
            return (SmartXactModeType)mode;
        }
        #endregion SmartXtract

        public string[] GetSensorLicenseFeatures()
        {
            String[] features = null;

            // Get required size
            uint requiredBufferSize = 0;
            uint requiredNumberOfFeatures = 0;
            ApiManager.CheckErrorCode(NativeMethods.SR_API_GetSensorNumberOfLicenseFeatures(Handle, out requiredNumberOfFeatures, out requiredBufferSize));

            // No features yields null, not an empty array.
            if (0 != requiredNumberOfFeatures)
            {
                features = new string[requiredNumberOfFeatures];
                for (uint i = 0; i < requiredNumberOfFeatures; ++i)
                {
                    // Each entry is created with requiredBufferSize NUL characters, the
                    // per-feature size reported by the count call.
                    features[i] = new String('\0', (int)requiredBufferSize);
                }
                ApiManager.CheckErrorCode(NativeMethods.SR_API_GetSensorLicenseFeatures(Handle, features, requiredNumberOfFeatures, requiredBufferSize));
            }
            return features;
        }

        #endregion Service Methods

        #region Exposure Time

        /// <summary>
        /// Gets exposure time range of sensor in micro seconds.
        /// </summary>
        /// <returns>Exposure time range of sensor in micro seconds.</returns>
        private ExposureTimeRange GetExposureDurationRange()
        {
            // Left unassigned on purpose: the out arguments of the native call definitely assign
            // both fields.
            ExposureTimeRange exposureTimeRange;

            ApiManager.CheckErrorCode(NativeMethods.SR_API_GetExposureDurationRange(Handle, out exposureTimeRange.mMinValueInUS, out exposureTimeRange.mMaxValueInUS));

            return exposureTimeRange;
        }

        /// <summary>
        /// Sets the exposure time.
        /// </summary>
        /// <param name="aExposureIndex">Index of the exposure.</param>
        /// <param name="aExposureTimeUS">The exposure time in micro seconds.</param>
        public void SetExposureDuration(int aExposureIndex, double aExposureTimeUS)
        {
            ApiManager.CheckErrorCode(NativeMethods.SR_API_SetExposureDuration(Handle, aExposureIndex, aExposureTimeUS));
        }

        /// <summary>
        /// Gets the exposure time.
        /// </summary>
        /// <param name="aExposureIndex">Index of the exposure.</param>
        /// <param name="aOutExposureTimeUS">The exposure time in micro seconds.</param>
        public void GetExposureDuration(int aExposureIndex, out double aOutExposureTimeUS)
        {
            ApiManager.CheckErrorCode(NativeMethods.SR_API_GetExposureDuration(Handle, aExposureIndex, out aOutExposureTimeUS));
        }

        public void SetNumberOfExposureTimes(int aNumberOfExposureTimes)
        {
            ApiManager.CheckErrorCode(NativeMethods.SR_API_SetNumberOfExposureTimes(Handle, aNumberOfExposureTimes));
        }

        public int GetNumberOfExposureTimes()
        {
            int numberOfExposureTimes;
            ApiManager.CheckErrorCode(NativeMethods.SR_API_GetNumberOfExposureTimes(Handle, out numberOfExposureTimes));
            return numberOfExposureTimes;
        }

        public void SetMultiExposureMode(MultipleExposureMergeModeType aMultiExposureMergeMode)
        {
            ApiManager.CheckErrorCode(NativeMethods.SR_API_SetMultiExposureMode(Handle, aMultiExposureMergeMode));
        }

        public MultipleExposureMergeModeType GetMultiExposureMode()
        {
            MultipleExposureMergeModeType  multiExposureMergeMode = MultipleExposureMergeModeType.NoMerge;
            ApiManager.CheckErrorCode(NativeMethods.SR_API_GetMultiExposureMode(Handle, out multiExposureMergeMode));
            return multiExposureMergeMode;
        }

        public void SetMultiExposureMergeModeOptimalValue(MultiExposureMergeModeOptimalValueType aOptimalValueType, UInt32 aOptimalValue)
        {
            ApiManager.CheckErrorCode(NativeMethods.SR_API_SetMultiExposureMergeModeOptimalValue(Handle, aOptimalValueType, aOptimalValue));
        }

        public void GetMultiExposureMergeModeOptimalValue(out MultiExposureMergeModeOptimalValueType aOutOptimalValueType, out UInt32 aOutOptimalValue)
        {
            ApiManager.CheckErrorCode(NativeMethods.SR_API_GetMultiExposureMergeModeOptimalValue(Handle, out aOutOptimalValueType, out aOutOptimalValue));
        }

        #endregion Exposure Time

        #region Gain

        public void SetGain(bool aIsEnable, int aGainValue)
        {
            ApiManager.CheckErrorCode(NativeMethods.SR_API_SetGain(Handle, aIsEnable, aGainValue));
        }

        public void GetGain(out bool aOutIsEnable, out int aOutGainValue)
        {
            ApiManager.CheckErrorCode(NativeMethods.SR_API_GetGain(Handle, out aOutIsEnable, out aOutGainValue));
        }
        #endregion Gain

        #region Prefilter

        /// <summary>
        /// Sets prefilter default parameters
        /// </summary>
        public void SetPrefilterDefault()
        {
            ApiManager.CheckErrorCode(NativeMethods.SR_API_SetPrefilterDefault(Handle));
        }

        /// <summary>
        /// Set pixel-wise prefilter settings.
        /// </summary>
        /// <param name="aMin">Minimum width denoising filter to remove small noise areas</param>
        /// <param name="aMax">Maximum width denoising filter to remove reflection areas</param>
        public void SetPrefilterLaserLineThickness(ushort aMin, ushort aMax)
        {
            ApiManager.CheckErrorCode(NativeMethods.SR_API_SetPrefilterLaserLineThickness(Handle, aMin, aMax));
        }

        public void GetPrefilterLaserLineThickness(out ushort aOutMin, out ushort aOutMax)
        {
            ApiManager.CheckErrorCode(NativeMethods.SR_API_GetPrefilterLaserLineThickness(Handle, out aOutMin, out aOutMax));
        }
        #endregion Prefilter

        #region Trigger Services

        /// <summary>
        /// Sets the start trigger.
        /// </summary>
        /// <param name="aSource">The source.</param>
        /// <param name="aIsEnable">If true enable the trigger, otherwise disable the trigger.</param>
        /// <param name="aCondition">The trigger condition.</param>
        public void SetStartTrigger(StartTriggerSource aSource, bool aIsEnable, TriggerEdgeMode aCondition)
        {
            ApiManager.CheckErrorCode(NativeMethods.SR_API_SetStartTrigger(Handle, aSource, aIsEnable, aCondition));
        }

        /// <summary>
        /// Gets the start trigger.
        /// </summary>
        /// <param name="aOutSource">The out source.</param>
        /// <param name="aOutIsEnable">if set to <c>true</c> [out is enable].</param>
        /// <param name="aOutCondition">The out condition.</param>
        public void GetStartTrigger(out StartTriggerSource aOutSource, out bool aOutIsEnable, out TriggerEdgeMode aOutCondition)
        {
            ApiManager.CheckErrorCode(NativeMethods.SR_API_GetStartTrigger(Handle, out aOutSource, out aOutIsEnable, out aOutCondition));
        }

        /// <summary>
        /// Sets the internal- or external sampling of the camera using a hardware/digital input channel.
        /// </summary>
        /// <param name="aMode">
        /// if set to <c>true</c> external trigger sampling is used,
        /// rate can only be set in the range of 0..8000Hz using SR_API_SetDataTriggerExternalTriggerFrequency(),
        /// otherwise SR_API_SetDataTriggerInternalFrequency() is used to set the internal trigger rate in the range of 0..4000Hz.
        /// </param>
        public void SetDataTriggerMode(DataTriggerMode aMode)
        {
            ApiManager.CheckErrorCode(NativeMethods.SR_API_SetDataTriggerMode(Handle, aMode));
        }

        /// <summary>
        /// Gets internal- or external sampling of the camera using a hardware/digital input channel is enabled.
        /// </summary>
        /// <param name="aOutMode"> The mode.</param>
        public void GetDataTriggerMode(out DataTriggerMode aOutMode)
        {
            ApiManager.CheckErrorCode(NativeMethods.SR_API_GetDataTriggerMode(Handle, out aOutMode));
        }

        /// <summary>
        /// Sets the internal sampling trigger rate in Hz.
        /// </summary>
        /// <param name="aInternalFrequencyHz">The internal frequency in hertz.</param>
        public void SetDataTriggerInternalFrequency(Int32 aInternalFrequencyHz)
        {
            ApiManager.CheckErrorCode(NativeMethods.SR_API_SetDataTriggerInternalFrequency(Handle, aInternalFrequencyHz));
        }

        /// <summary>
        /// Gets the internal sampling trigger rate in Hz.
        /// </summary>
        /// <returns>The internal frequency in hertz.</returns>
        public Int32 GetDataTriggerInternalFrequency()
        {
            Int32 internalFrequencyHz;

            ApiManager.CheckErrorCode(NativeMethods.SR_API_GetDataTriggerInternalFrequency(Handle, out internalFrequencyHz));

            return internalFrequencyHz;
        }

        /// <summary>
        /// Sets the external trigger source that will be used if SR_API_SetDataTriggerMode() has been set to External or Synchronized.
        /// </summary>
        /// <param name="aExternalTriggerSource">The data external trigger source.</param>
        public void SetDataTriggerExternalTriggerSource(DataTriggerSource aExternalTriggerSource)
        {
            ApiManager.CheckErrorCode(NativeMethods.SR_API_SetDataTriggerExternalTriggerSource(Handle, aExternalTriggerSource));
        }

        /// <summary>
        /// Gets data external trigger source.
        /// </summary>
        /// <returns> a external trigger source.</returns>
        public DataTriggerSource GetDataTriggerExternalTriggerSource()
        {
            DataTriggerSource result = DataTriggerSource.Input1;
            ApiManager.CheckErrorCode(NativeMethods.SR_API_GetDataTriggerExternalTriggerSource(Handle, out result));
            return result;
        }

        /// <summary>
        /// Sets the parameters for external trigger sampling.
        /// </summary>
        /// <param name="aTriggerDivider">The trigger divider.</param>
        /// <param name="aTriggerDelay">The trigger delay.</param>
        /// <param name="aTriggerDirection">The trigger direction.</param>
        public void SetDataTriggerExternalTriggerParameters(Int32 aTriggerDivider, Int32 aTriggerDelay, TriggerEdgeMode aTriggerDirection)
        {
            ApiManager.CheckErrorCode(NativeMethods.SR_API_SetDataTriggerExternalTriggerParameters(Handle, aTriggerDivider, aTriggerDelay, aTriggerDirection));
        }

        /// <summary>
        /// Gets the parameters for external trigger sampling.
        /// </summary>
        /// <param name="aOutTriggerDivider">The out trigger divider.</param>
        /// <param name="aOutTriggerDelay">The out trigger delay.</param>
        /// <param name="aOutTriggerDirection">The out trigger direction.</param>
        public void GetDataTriggerExternalTriggerParameters(out Int32 aOutTriggerDivider, out Int32 aOutTriggerDelay, out TriggerEdgeMode aOutTriggerDirection)
        {
            ApiManager.CheckErrorCode(NativeMethods.SR_API_GetDataTriggerExternalTriggerParameters(Handle, out aOutTriggerDivider, out aOutTriggerDelay, out aOutTriggerDirection));
        }

        /// <summary>
        /// Gets the external trigger rate in Hz.
        /// </summary>
        /// <returns>The external trigger rate in Hz.</returns>
        public Int32 GetExternalTriggerRate()
        {
            Int32 rateInHz;

            ApiManager.CheckErrorCode(NativeMethods.SR_API_GetExternalTriggerRate(Handle, out rateInHz));

            return rateInHz;
        }

        #endregion Trigger Services

        #region Laser Services

        /// <summary>
        /// Gets laser safety mode.
        /// </summary>
        /// <returns>The laser safety mode.</returns>
        public LaserSafetyMode GetLaserSafetyMode()
        {
            LaserSafetyMode laserSafetyMode = LaserSafetyMode.Invalid;
            ApiManager.CheckErrorCode(NativeMethods.SR_API_GetLaserSafetyMode(Handle, out laserSafetyMode));
            return laserSafetyMode;
        }

        /// <summary>
        /// Sets the laser power.
        /// </summary>
        /// <param name="aIsEnable">If true enable the laser, otherwise disable the laser.</param>
        public void SetLaserPower(bool aIsEnable)
        {
            ApiManager.CheckErrorCode(NativeMethods.SR_API_SetLaserPower(Handle, aIsEnable));
        }

        /// <summary>
        /// Gets the laser power.
        /// </summary>
        /// <returns>True if laser is enable, otherwise false.</returns>
        public bool GetLaserPower()
        {
            bool isLaserEnabled = false;

            ApiManager.CheckErrorCode(NativeMethods.SR_API_GetLaserPower(Handle, out isLaserEnabled));

            return isLaserEnabled;
        }

        /// <summary>
        /// Sets the laser mode.
        /// </summary>
        /// <param name="aMode">The laser mode.</param>
        public void SetLaserMode(LaserMode aMode)
        {
            ApiManager.CheckErrorCode(NativeMethods.SR_API_SetLaserMode(Handle, aMode));
        }

        /// <summary>
        /// Gets the laser mode.
        /// </summary>
        /// <returns>The laser mode.</returns>
        public LaserMode GetLaserMode()
        {
            LaserMode laserMode = LaserMode.PulsedMode;

            ApiManager.CheckErrorCode(NativeMethods.SR_API_GetLaserMode(Handle, out laserMode));

            return laserMode;
        }

        /// <summary>
        /// Sets the laser brightness.
        /// </summary>
        /// <param name="aPercent">The brightness in percent.</param>
        public void SetLaserBrightness(int aPercent)
        {
            ApiManager.CheckErrorCode(NativeMethods.SR_API_SetLaserBrightness(Handle, aPercent));
        }

        /// <summary>
        /// Gets the laser brightness.
        /// </summary>
        /// <returns>The laser brightness in percent.</returns>
        public int GetLaserBrightness()
        {
            int percent;

            ApiManager.CheckErrorCode(NativeMethods.SR_API_GetLaserBrightness(Handle, out percent));

            return percent;
        }

        #endregion Laser Services

        #region Parameter Set Services

        public void LoadParameterSetFromFile(string aFilename)
        {
            ApiManager.CheckErrorCode(NativeMethods.SR_API_LoadParameterSetFromFile(Handle, aFilename));
        }

        public void SendParameterSetToSensor()
        {
            ApiManager.CheckErrorCode(NativeMethods.SR_API_SendParameterSetToSensor(Handle));
        }

        public void SaveParameterSet(string aFilename)
        {
            ApiManager.CheckErrorCode(NativeMethods.SR_API_SaveParameterSet(Handle, aFilename));
        }

        #endregion Parameter Set Services

        #region Acquisition Services
        public void SetImageAcquisitionType(ImageAcquisitionType aImageAcquisitionType)
        {
            ApiManager.CheckErrorCode(NativeMethods.SR_API_SetImageAcquisitionType(Handle, aImageAcquisitionType));
        }

        public ImageAcquisitionType GetImageAcquisitionType()
        {
            ImageAcquisitionType result = ImageAcquisitionType.LiveImage;
            ApiManager.CheckErrorCode(NativeMethods.SR_API_GetImageAcquisitionType(Handle, out result));
            return result;
        }

        public void SetAcquisitionImageTypeFlags(AcquisitionImageTypeFlags aImageTypeFlags)
        {
            // Flags are combined bitwise and sent as one UInt32.
            ApiManager.CheckErrorCode(NativeMethods.SR_API_SetAcquisitionImageTypeFlags(Handle, (UInt32)aImageTypeFlags));
        }

        public AcquisitionImageTypeFlags GetAcquisitionImageTypeFlags()
        {
            UInt32 result = 0u;
            ApiManager.CheckErrorCode(NativeMethods.SR_API_GetAcquisitionImageTypeFlags(Handle, out result));
            // Bits the device sets that are not declared in AcquisitionImageTypeFlags are kept in
            // the returned value.
            return (AcquisitionImageTypeFlags)result;
        }

        public void SetAcquisitionMode(AcquisitionMode aMode)
        {
            ApiManager.CheckErrorCode(NativeMethods.SR_API_SetAcquisitionMode(Handle, aMode));
        }

        public AcquisitionMode GetAcquisitionMode()
        {
            AcquisitionMode result = AcquisitionMode.Snapshot;
            ApiManager.CheckErrorCode(NativeMethods.SR_API_GetAcquisitionMode(Handle, out result));
            return result;
        }

        public void SetNumberOfProfilesToCapture(UInt32 aNumberOfProfiles)
        {
            ApiManager.CheckErrorCode(NativeMethods.SR_API_SetNumberOfProfilesToCapture(Handle, aNumberOfProfiles));
        }

        public UInt32 GetNumberOfProfilesToCapture()
        {
            UInt32 result = 0u;
            ApiManager.CheckErrorCode(NativeMethods.SR_API_GetNumberOfProfilesToCapture(Handle, out result));
            return result;
        }

        public void Set3DLaserLineBrightnessThreshold(int aExposureIndex, int aThreshold)
        {
            ApiManager.CheckErrorCode(NativeMethods.SR_API_Set3DLaserLineBrightnessThreshold(Handle, aExposureIndex, aThreshold));
        }

        public int Get3DLaserLineBrightnessThreshold(int aExposureIndex)
        {
            int threshold = 0;
            ApiManager.CheckErrorCode(NativeMethods.SR_API_Get3DLaserLineBrightnessThreshold(Handle, aExposureIndex, out threshold));
            return threshold;
        }

        #endregion Acquisition Services

        #region Reflection Filter

        /// <summary>
        /// Enables or disables the sensor's reflection detection algorithm.
        /// </summary>
        /// <param name="aIsEnable">If true enable the sensor's reflection detection algorithm, otherwise disable it.</param>
        /// <param name="aAlgorithm">The sensor's reflection detection algorithm to use.</param>
        /// <param name="aPreset">Sensor's reflection detection algorithm level.</param>
        public void SetReflectionFilter(bool aIsEnable, int aAlgorithm, int aPreset)
        {
            ApiManager.CheckErrorCode(NativeMethods.SR_API_SetReflectionFilter(Handle, aIsEnable, aAlgorithm, aPreset));
        }

        /// <summary>
        /// Gets the state of the sensor's reflection detection.
        /// </summary>
        /// <param name="aOutIsEnable">True if reflection detection algorithm is enabled, otherwise false.</param>
        /// <param name="aOutAlgorithm">The sensor's reflection detection algorithm.</param>
        /// <param name="aOutPreset">Sensor's reflection detection algorithm level.</param>
        public void GetReflectionFilter(out bool aOutIsEnable, out int aOutAlgorithm, out int aOutPreset)
        {
            ApiManager.CheckErrorCode(NativeMethods.SR_API_GetReflectionFilter(Handle, out aOutIsEnable, out aOutAlgorithm, out aOutPreset));
        }

        #endregion Reflection Filter

        #region Sensor Performance Services

        /// <summary>
        /// Gets the actual scan rate and it's change for triggered acquisition modes.
        /// </summary>
        /// <param name="aOutScanRateHz">The scan rate in hertz.</param>
        /// <param name="aOutTriggerOverflow">The trigger overflow.</param>
        public void GetScanRate(out int aOutScanRateHz, out Int32 aOutTriggerOverflow)
        {
            ApiManager.CheckErrorCode(NativeMethods.SR_API_GetScanRate(Handle, out aOutScanRateHz, out aOutTriggerOverflow));
        }

        /// <summary>
        /// Gets the maximum scan rate in hertz. The maximum possible scan rate is dependent on calibration, exposure time,
        /// image resolution, communication bandwidth etc..
        /// </summary>
        /// <returns>The maximum scan rate in hertz.</returns>
        public int GetMaximumScanRate()
        {
            int result = 0;
            ApiManager.CheckErrorCode(NativeMethods.SR_API_GetMaximumScanRate(Handle, out result));
            return result;
        }

        /// <summary>
        /// Gets the current transmission rate. This function always returns the transmission rate of the last image.
        /// </summary>
        /// <returns>The transmission rate in MBytes/sec.</returns>
        public int GetTransmissionRate()
        {
            int result = 0;
            ApiManager.CheckErrorCode(NativeMethods.SR_API_GetTransmissionRate(Handle, out result));
            return result;
        }

        /// <summary>
        /// Sets the packet size in bytes.
        /// </summary>
        /// <param name="aPacketSize"> Size of the packet.</param>
        public void SetPacketSize(uint aPacketSize)
        {
            ApiManager.CheckErrorCode(NativeMethods.SR_API_SetPacketSize(Handle, aPacketSize));
        }

        /// <summary>
        /// Gets the packet size in bytes.
        /// </summary>
        /// <returns>The packet size in bytes.</returns>
        public uint GetPacketSize()
        {
            uint result = 0u;
            ApiManager.CheckErrorCode(NativeMethods.SR_API_GetPacketSize(Handle, out result));
            return result;
        }

        /// <summary>
        /// Sets the packet timeout in milliseconds.
        /// </summary>
        /// <param name="aPacketTimeout"> Timeout for the paket.</param>
        public void SetPacketTimeOut(TimeSpan aPacketTimeout)
        {
            // Rounded up to whole milliseconds: 0.2 ms becomes 1 ms and 2.5 ms becomes 3 ms. The
            // getter returns whole milliseconds, so a round trip can differ from the value set.
            uint timeoutInMs = (uint)(Math.Ceiling(aPacketTimeout.TotalMilliseconds));
            ApiManager.CheckErrorCode(NativeMethods.SR_API_SetPacketTimeOut(Handle, timeoutInMs));
        }

        /// <summary>
        /// Gets the packet timeout in milliseconds.
        /// </summary>
        /// <returns>The packet timeout.</returns>
        public TimeSpan GetPacketTimeOut()
        {
            uint result = 0u;
            ApiManager.CheckErrorCode(NativeMethods.SR_API_GetPacketTimeOut(Handle, out result));
            return TimeSpan.FromMilliseconds(result);
        }

        #endregion Sensor Performance Services

        #region acquisition actions

        /// <summary>
        /// Starts a single laser profile acquisition.
        /// </summary>
        public void StartAcquisition()
        {
            ApiManager.CheckErrorCode(NativeMethods.SR_API_StartAcquisition(Handle));
        }

        /// <summary>
        /// Stops all profile acquisition.
        /// </summary>
        public void StopAcquisition()
        {
            ApiManager.CheckErrorCode(NativeMethods.SR_API_StopAcquisition(Handle));
        }

        #endregion acquisition actions

        #region MetaData Services

        /// <summary>
        /// Sets the meta data level.
        /// </summary>
        /// <param name="aMetaDataLevel">The level of data export.</param>
        public void SetMetaDataLevel(MetaDataLevel aMetaDataLevel)
        {
            ApiManager.CheckErrorCode(NativeMethods.SR_API_SetMetaDataLevel(Handle, aMetaDataLevel));
        }

        /// <summary>
        /// Gets the meta data level.
        /// </summary>
        /// <returns>The level of data export.</returns>
        public MetaDataLevel GetMetaDataLevel()
        {
            MetaDataLevel result = MetaDataLevel.Off;
            ApiManager.CheckErrorCode(NativeMethods.SR_API_GetMetaDataLevel(Handle, out result));
            return result;
        }

        /// <summary>
        /// Gets time stamp period of sensor.
        /// </summary>
        /// <returns>The time stamp period of sensor (0.1 microsecond steps, e.g. 10 = 1 microsecond).</returns>
        private ulong GetMetaDataTimeStampPeriod()
        {
            ulong result = 0ul;
            ApiManager.CheckErrorCode(NativeMethods.SR_API_GetMetaDataTimeStampPeriod(Handle, out result));
            return result;
        }

        #endregion MetaData Services

        #region Calibration

        /// <summary>
        /// Loads the calibration data from file.
        /// </summary>
        /// <param name="aFilename">The filename.</param>
        public void LoadCalibrationDataFromFile(string aFilename)
        {
            ApiManager.CheckErrorCode(NativeMethods.SR_API_LoadCalibrationDataFromFile(Handle, aFilename));
        }

        /// <summary>
        /// Loads the calibration data from sensor.
        /// </summary>
        public void LoadCalibrationDataFromSensor()
        {
            ApiManager.CheckErrorCode(NativeMethods.SR_API_LoadCalibrationDataFromSensor(Handle));
        }

        public bool IsCalibrationDataAvailableOnSensor()
        {
            bool isAvailable = false;

            ApiManager.CheckErrorCode(NativeMethods.SR_API_IsCalibrationDataAvailableOnSensor(Handle, out isAvailable));

            return isAvailable;
        }

        public bool IsCalibrationDataXEnhancementAvailable()
        {
            bool isAvailable = false;

            ApiManager.CheckErrorCode(NativeMethods.SR_API_IsCalibrationDataXEnhancementAvailable(Handle, out isAvailable));

            return isAvailable;
        }

        public void SetCalibrationDataXEnhancement(bool aIsEnable)
        {
            ApiManager.CheckErrorCode(NativeMethods.SR_API_SetCalibrationDataXEnhancement(Handle, aIsEnable));
        }

        public bool GetCalibrationDataXEnhancement()
        {
            bool isEnable = false;

            ApiManager.CheckErrorCode(NativeMethods.SR_API_GetCalibrationDataXEnhancement(Handle, out isEnable));

            return isEnable;
        }

        /// <summary>
        /// Applies the transport resolution.
        /// </summary>
        /// <param name="aPoints">The points.</param>
        /// <param name="aWidth">The width.</param>
        /// <param name="aHeight">The height.</param>
        public void ApplyTransportResolution(Point3F[] aPoints, int aWidth, int aHeight)
        {
            unsafe{
                // The array is pinned only for this call. aWidth and aHeight are passed as given
                // and are not checked against aPoints.Length.
                fixed (Point3F* points = aPoints)
                {
                    ApiManager.CheckErrorCode(NativeMethods.SR_API_ApplyTransportResolution(Handle, points, aWidth, aHeight));
                }
            }
        }

        /// <summary>
        /// Applies the transport resolution offset.
        /// </summary>
        public static void ApplyTransportResolutionOffset(float aOffsetX, Point3F[] aPoints)
        {
            // Static, so it needs no connected sensor. aPoints must not be null, because
            // aPoints.Length is read for the count.
            unsafe{
                fixed (Point3F* points = aPoints)
                {
                    ApiManager.CheckErrorCode(NativeMethods.SR_API_ApplyTransportResolutionOffset(aOffsetX, points, aPoints.Length));
                }
            }
        }

        /// <summary>
        /// Gets the dimensions of the zmap.
        /// </summary>
        /// <param name="aOriginX">The extraction window origin x.</param>
        /// <param name="aWidth">The extraction window width.</param>
        /// <param name="aLateralResolution">The lateral resolution.</param>
        /// <param name="aVerticalResolution">The vertical resolution.</param>
        /// <param name="aOutZMapWidth">The output z map width.</param>
        /// <param name="aOutFovRange">Field of view range of laser line.</param>
        /// <param name="aOutFovStartPos">Start height of field of view of laser line.</param>
        /// <param name="aOutFovEndPos">End height of field of view of laser line.</param>
        public void GetZmapDimensions(Int32 aOriginX, int aWidth, float aLateralResolution, float aVerticalResolution,
                                      out int aOutZMapWidth, out float aOutFovRange, out float aOutFovStartPos, out float aOutFovEndPos)
        {
            UInt32 zMapWidth = 0u;
            ApiManager.CheckErrorCode(NativeMethods.SR_API_GetZmapDimensions(Handle, aOriginX, aWidth, aLateralResolution, aVerticalResolution,
                                                                             out zMapWidth, out aOutFovRange, out aOutFovStartPos, out aOutFovEndPos));
            // The native width is unsigned. Values above int.MaxValue would turn negative in this
            // cast.
            aOutZMapWidth = (int)zMapWidth;
        }

        /// <summary>
        /// Creates the z map.
        /// </summary>
        /// <param name="aOriginX">The origin x.</param>
        /// <param name="aWidth">The width.</param>
        /// <param name="aHeight">The height.</param>
        /// <param name="aLateralResolution">The lateral resolution.</param>
        /// <param name="aVerticalResolution">The vertical resolution.</param>
        /// <param name="aSrcProfileBuffer">The source profile buffer.</param>
        /// <param name="aSrcIntensityBuffer">The laser intensity buffer.</param>
        /// <param name="aSrcLaserLineThicknessBuffer">The laser line thickness buffer.</param>
        /// <param name="aZMapWidth">Width of the z map.</param>
        /// <param name="aDstZMapBuffer">The destination z map buffer.</param>
        /// <param name="aDstIntensityBuffer">The destination intensity buffer.</param>
        /// <param name="aDstLaserLineThicknessBuffer">The destination laser line thickness buffer.</param>
        public void CreateZMap(
            int aOriginX,
            int aWidth,
            int aHeight,
            float aLateralResolution,
            float aVerticalResolution,
            UInt16[] aSrcProfileBuffer,
            UInt16[] aSrcIntensityBuffer,
            UInt16[] aSrcLaserLineThicknessBuffer,
            int aZMapWidth,
            UInt16[] aDstZMapBuffer,
            UInt16[] aDstIntensityBuffer,
            UInt16[] aDstLaserLineThicknessBuffer
            )
        {
            // A negative origin is rejected because it is passed to native code as an unsigned
            // value.
            if (aOriginX < 0)
            {
                throw new ArgumentException(nameof(aOriginX));
            }

            // Width, height and z-map width must all be at least 1. Zero or negative values are
            // rejected before any buffer size is computed.
            if (0 >= aWidth)
            {
                throw new ArgumentException(nameof(aWidth));
            }

            if (0 >= aHeight)
            {
                throw new ArgumentException(nameof(aHeight));
            }

            if (0 >= aZMapWidth)
            {
                throw new ArgumentException(nameof(aZMapWidth));
            }

            // Computed in unchecked int arithmetic, so width times height must stay below 2^31.
            // For example, width 2048 and height 1000 need at least 2,048,000 source elements.
            UInt32 srcProfileCount = (UInt32)(aWidth * aHeight);

            // aSrcProfileBuffer is required. A null array throws NullReferenceException here
            // rather than ArgumentNullException.
            if (aSrcProfileBuffer.Length < srcProfileCount)
            {
                throw new ArgumentException(nameof(aSrcProfileBuffer));
            }

            // The intensity and thickness inputs are optional. When null they pass a null pointer
            // to native code; when present they must hold at least width times height elements.
            if (null != aSrcIntensityBuffer && aSrcIntensityBuffer.Length < srcProfileCount)
            {
                throw new ArgumentException(nameof(aSrcIntensityBuffer));
            }

            if (null != aSrcLaserLineThicknessBuffer && aSrcLaserLineThicknessBuffer.Length < srcProfileCount)
            {
                throw new ArgumentException(nameof(aSrcLaserLineThicknessBuffer));
            }

            UInt32 dstZMapWidth = (UInt32)aZMapWidth;
            // Destination buffers are sized by the z-map width, not the source width. A z-map
            // width of 1500 with height 1000 needs 1,500,000 elements in each destination buffer
            // that is supplied.
            UInt32 dstZMapCount = dstZMapWidth * (UInt32)aHeight;

            // The z-map destination is the only required output. The intensity and thickness
            // destinations may be null.
            if (null == aDstZMapBuffer)
            {
                throw new ArgumentNullException(nameof(aDstZMapBuffer));
            }

            if (aDstZMapBuffer.Length < dstZMapCount)
            {
                throw new ArgumentException(nameof(aDstZMapBuffer));
            }

            // The destination intensity and thickness buffers are optional, like their sources. A
            // null array is passed as a null pointer.
            if (null != aDstIntensityBuffer && aDstIntensityBuffer.Length < dstZMapCount)
            {
                throw new ArgumentException(nameof(aDstIntensityBuffer));
            }

            if (null != aDstLaserLineThicknessBuffer && aDstLaserLineThicknessBuffer.Length < dstZMapCount)
            {
                throw new ArgumentException(nameof(aDstLaserLineThicknessBuffer));
            }

            unsafe
            {
                // All six arrays stay pinned only for the duration of the native call. Native code
                // must not keep these pointers afterwards.
                fixed (ushort* profilesPtr = aSrcProfileBuffer, intensitiesPtr = aSrcIntensityBuffer, laserLineThicknesssPtr = aSrcLaserLineThicknessBuffer, zMapPtr = aDstZMapBuffer, dstIntensitiesPtr = aDstIntensityBuffer, dstLaserLineThicknesssPtr = aDstLaserLineThicknessBuffer)
                {
                    // dstZMapWidth is passed by reference. Any value the native side writes back
                    // is not copied to the caller.
                    ApiManager.CheckErrorCode(NativeMethods.SR_API_CreateZMap(Handle, (uint)aOriginX, (uint)aWidth, (uint)aHeight, aLateralResolution, aVerticalResolution, profilesPtr, intensitiesPtr, laserLineThicknesssPtr, ref dstZMapWidth, zMapPtr, dstIntensitiesPtr, dstLaserLineThicknesssPtr));
                }
            }
        }

        /// <summary>
        /// Gets the default zmap resolution.
        /// </summary>
        /// <param name="aOutLateralResolution">The lateral resolution.</param>
        /// <param name="aOutVerticalResolution">The vertical resolution.</param>
        public void GetDefaultZmapResolution(out float aOutLateralResolution, out float aOutVerticalResolution)
        {
            ApiManager.CheckErrorCode(NativeMethods.SR_API_GetDefaultZmapResolution(Handle, out aOutLateralResolution, out aOutVerticalResolution));
        }

        /// <summary>
        /// Sets the zmap resolution.
        /// </summary>
        /// <param name="aLateralResolution">The lateral resolution.</param>
        /// <param name="aVerticalResolution">The vertical resolution.</param>
        public void SetZmapResolution(float aLateralResolution, float aVerticalResolution)
        {
            ApiManager.CheckErrorCode(NativeMethods.SR_API_SetZmapResolution(Handle, aLateralResolution, aVerticalResolution));
        }

        /// <summary>
        /// Gets the zmap resolution.
        /// </summary>
        /// <param name="aOutLateralResolution">The lateral resolution.</param>
        /// <param name="aOutVerticalResolution">The vertical resolution.</param>
        public void GetZmapResolution(out float aOutLateralResolution, out float aOutVerticalResolution)
        {
            ApiManager.CheckErrorCode(NativeMethods.SR_API_GetZmapResolution(Handle, out aOutLateralResolution, out aOutVerticalResolution));
        }

        public void GetMeasurementRange(out Int32 aOutMin, out Int32 aOutMax)
        {
            ApiManager.CheckErrorCode(NativeMethods.SR_API_GetMeasurementRange(Handle, out aOutMin, out aOutMax));
        }

        /// <summary>
        /// Sets the tilt correction pitch.
        /// </summary>
        /// <param name="aDegree">The degree.</param>
        public void SetTiltCorrectionPitch(float aDegree)
        {
            ApiManager.CheckErrorCode(NativeMethods.SR_API_SetTiltCorrectionPitch(Handle, aDegree));
        }

        /// <summary>
        /// Gets the tilt correction pitch.
        /// </summary>
        /// <returns>The angle in degrees.</returns>
        public float GetTiltCorrectionPitch()
        {
            float result = 0.0f;
            ApiManager.CheckErrorCode(NativeMethods.SR_API_GetTiltCorrectionPitch(Handle, out result));
            return result;
        }

        /// <summary>
        /// Sets the tilt correction yaw.
        /// </summary>
        /// <param name="aDegree">The degree.</param>
        public void SetTiltCorrectionYaw(float aDegree)
        {
            ApiManager.CheckErrorCode(NativeMethods.SR_API_SetTiltCorrectionYaw(Handle, aDegree));
        }

        /// <summary>
        /// Gets the tilt correction yaw.
        /// </summary>
        /// <returns>The angle in degrees.</returns>
        public float GetTiltCorrectionYaw()
        {
            float result = 0.0f;
            ApiManager.CheckErrorCode(NativeMethods.SR_API_GetTiltCorrectionYaw(Handle, out result));
            return result;
        }

        /// <summary>
        /// Sets the transport resolution of all transferred laser profiles. This functionality is useful to reduce /
        /// increase the overall size of all transferred LaserProfiles between the sensor and application in case of
        /// e.g. bandwith limitations.
        /// </summary>
        /// <param name="aTransportResolution">The transport resolution (0.125, 0.25, 0.5, 1).</param>
        public void SetTransportResolution(float aTransportResolution)
        {
            ApiManager.CheckErrorCode(NativeMethods.SR_API_SetTransportResolution(Handle, aTransportResolution));
        }

        /// <summary>
        /// Gets the transport resolution.
        /// </summary>
        /// <returns>Resolution of laser profile.</returns>
        public float GetTransportResolution()
        {
            float result = 0.0f;
            ApiManager.CheckErrorCode(NativeMethods.SR_API_GetTransportResolution(Handle, out result));
            return result;
        }

        #endregion Calibration

        #region Sensor Temparature Services

        /// <summary>
        /// Gets the sensor temperature.
        /// </summary>
        /// <returns>
        /// The temperature in centigrade.
        /// If temperature is not yet available it returns 0, this is the case if no acquisition has
        /// been made or if the data module (accessori board) is not present.
        /// </returns>
        public float GetTemperature()
        {
            float result = 0.0f;
            ApiManager.CheckErrorCode(NativeMethods.SR_API_GetSensorTemperature(Handle, out result));
            return result;
        }

        /// <summary>
        /// Gets the number of temperature sensors of sensor.
        /// </summary>
        /// <returns>The number of temperature sensors of sensor.</returns>
        public UInt32 GetNumberOfTemperatureSensors()
        {
            UInt32 result = 0;
            ApiManager.CheckErrorCode(NativeMethods.SR_API_GetNumberOfTemperatureSensors(Handle, out result));
            return result;
        }

        /// <summary>
        /// Gets the temperature sensor name of sensor.
        /// </summary>
        /// <param name="aTemperatureSensorIndex">The temperature sensor index.</param>
        /// <returns>The temperature sensor name.</returns>
        public string GetTemperatureSensorName(UInt32 aTemperatureSensorIndex)
        {
            IntPtr name = IntPtr.Zero;
            ApiManager.CheckErrorCode(NativeMethods.SR_API_GetTemperatureSensorName(Handle, aTemperatureSensorIndex, out name));
            // The native string is only read and copied here, never freed, so ownership stays with
            // the native side. A zero pointer gives a null string.
            return Marshal.PtrToStringAnsi(name);
        }

        /// <summary>
        /// Gets the temperature sensor description of sensor.
        /// </summary>
        /// <param name="aTemperatureSensorIndex">The temperature sensor index.</param>
        /// <returns>The temperature sensor description.</returns>
        public string GetTemperatureSensorDescription(UInt32 aTemperatureSensorIndex)
        {
            IntPtr name = IntPtr.Zero;
            ApiManager.CheckErrorCode(NativeMethods.SR_API_GetTemperatureSensorDescription(Handle, aTemperatureSensorIndex, out name));
            // Copies the native string without freeing it. A zero pointer yields null.
            return Marshal.PtrToStringAnsi(name);
        }

        /// <summary>
        /// Gets the temperature sensor value of sensor in centigrade.
        /// </summary>
        /// <param name="aTemperatureSensorIndex">The temperature sensor index.</param>
        /// <returns>The temperature sensor value of sensor in centigrade.</returns>
        public float GetTemperatureSensorValue(UInt32 aTemperatureSensorIndex)
        {
            float sensorValue = 0.0f;
            ApiManager.CheckErrorCode(NativeMethods.SR_API_GetTemperatureSensorValue(Handle, aTemperatureSensorIndex, out sensorValue));
            return sensorValue;
        }

        public void SetTemperatureSensorDataLogging(UInt32 aTemperatureSensorIndex, Boolean aEnable)
        {
            ApiManager.CheckErrorCode(NativeMethods.SR_API_SetTemperatureSensorDataLogging(Handle, aTemperatureSensorIndex, aEnable));
        }

        public void StartTemperatureDataLogging(TimeSpan aInterval, OnTemperatureDataLoggingDelegate aCallback, object aUserData)
        {
            // The interval is rounded up to whole milliseconds: 1.5 s becomes 1500 and 0.3 ms
            // becomes 1.
            UInt32 intervalInMS = (UInt32)(Math.Ceiling(aInterval.TotalMilliseconds));

            // The native start runs inside the lock, and the callback and user data are stored
            // before the lock is released. The handler reads both under the same lock, so a tick
            // arriving straight after the start waits and then sees the new pair together. If the
            // native start throws, the previous callback and user data are left in place.
            lock (mTemperatureDataLogging.mLock) // inform the internal handler
            {
                // keep the local callback values accessible from handler
                ApiManager.CheckErrorCode(NativeMethods.SR_API_StartTemperatureDataLogging(Handle, intervalInMS, mTemperatureDataLoggingDelegate, IntPtr.Zero));
                // Stored only after the native start succeeded. A failed start keeps the earlier
                // callback and user data.
                mTemperatureDataLogging.mCallback = aCallback;
                mTemperatureDataLogging.mUserData = aUserData;
            }
        }

        public void StopTemperatureDataLogging()
        {
            ApiManager.CheckErrorCode(NativeMethods.SR_API_StopTemperatureDataLogging(Handle));
        }

        #endregion Sensor Temparature Services

        #region Sensor Communication

        private void GetModelNameAndPartNumber(out string aOutModelName, out string aOutPartNumber)
        {
            unsafe
            {
                char* modelNameAddr = stackalloc char[Constants.mModelNameSize];
                char* partNumberAddr = stackalloc char[Constants.mPartNumberSize];
                ApiManager.CheckErrorCode(NativeMethods.SR_API_GetSensorModelName(Handle, modelNameAddr, partNumberAddr));
                // The first 32 bytes are decoded and cut at the native terminator, so no padding
                // remains. The buffer holds 32 chars, which is 64 bytes.
                aOutModelName = new string((sbyte*)modelNameAddr, 0, Constants.mModelNameSize, Encoding.ASCII).Split('\0')[0];
                aOutPartNumber = new string((sbyte*)partNumberAddr, 0, Constants.mPartNumberSize, Encoding.ASCII).Split('\0')[0];
            }
        }

        private string GetModelName()
        {
            string modelName, partNumber;
            GetModelNameAndPartNumber(out modelName, out partNumber);
            return modelName;
        }

        private string GetPartNumber()
        {
            unsafe
            {
                char* partNumberAddr = stackalloc char[Constants.mPartNumberSize];
                ApiManager.CheckErrorCode(NativeMethods.SR_API_GetSensorPartNumber(Handle, partNumberAddr));
                // Decodes 16 bytes of the 32-byte buffer and cuts them at the terminator.
                return new string((sbyte*)partNumberAddr, 0, Constants.mPartNumberSize, Encoding.ASCII).Split('\0')[0];
            }
        }

        private UInt16 GetPartNumberRevision()
        {
            UInt16 revision = 0;
            ApiManager.CheckErrorCode(NativeMethods.SR_API_GetSensorPartNumberRevision(Handle, out revision));
            return revision;
        }

        private string GetSerialNumber()
        {
            unsafe
            {
                char* serialNumberAddr = stackalloc char[Constants.mSerialNumberSize];
                ApiManager.CheckErrorCode(NativeMethods.SR_API_GetSensorSerialNumber(Handle, serialNumberAddr));
                // At most 24 characters, cut at the native terminator.
                return new string((sbyte*)serialNumberAddr, 0, Constants.mSerialNumberSize, Encoding.ASCII).Split('\0')[0];
            }
        }

        private string GetFirmwareVersion()
        {
            unsafe
            {
                char* firmwareVersionAddr = stackalloc char[Constants.mFirmwareVersionSize];
                ApiManager.CheckErrorCode(NativeMethods.SR_API_GetSensorFirmwareVersion(Handle, firmwareVersionAddr));
                // 4096 chars on the stack is 8192 bytes, of which the first 4096 are decoded and
                // cut at the native terminator.
                return new string((sbyte*)firmwareVersionAddr, 0, Constants.mFirmwareVersionSize, Encoding.ASCII).Split('\0')[0];
            }
        }

        private string GetMacAddress()
        {
            unsafe
            {
                // read sensor mac address
                char* macAddressBuf = stackalloc char[Constants.mMacAddressSize];
                ApiManager.CheckErrorCode(NativeMethods.SR_API_GetSensorMacAddress(Handle, macAddressBuf));

                // At most 24 characters, cut at the first zero byte.
                return new string((sbyte*)macAddressBuf, 0, Constants.mMacAddressSize, Encoding.ASCII).Split('\0')[0];
            }
        }

        public void SetSubnetMask(string aSubnetMask)
        {
            ApiManager.CheckErrorCode(NativeMethods.SR_API_SetSensorSubnetMask(Handle, aSubnetMask));
        }

        public string GetSubnetMask()
        {
            unsafe
            {
                char* subnetMaskBuf = stackalloc char[Constants.mSubnetMaskSize];
                ApiManager.CheckErrorCode(NativeMethods.SR_API_GetSensorSubnetMask(Handle, subnetMaskBuf));
                // At most 16 characters, cut at the first zero byte.
                return new string((sbyte*)subnetMaskBuf, 0, Constants.mSubnetMaskSize, Encoding.ASCII).Split('\0')[0];
            }
        }

        public void SetNetworkGateway(string aGateway)
        {
            ApiManager.CheckErrorCode(NativeMethods.SR_API_SetSensorNetworkGateway(Handle, aGateway));
        }

        public string GetNetworkGateway()
        {
            unsafe
            {
                char* gatewayBuf = stackalloc char[Constants.mGatewaySize];
                ApiManager.CheckErrorCode(NativeMethods.SR_API_GetSensorNetworkGateway(Handle, gatewayBuf));

                // At most 16 characters, cut at the first zero byte.
                return new string((sbyte*)gatewayBuf, 0, Constants.mGatewaySize, Encoding.ASCII).Split('\0')[0];
            }
        }

        public void ChangeIpAddress(IPEndPoint aIpEndPoint)
        {
            // test params
            if (null == aIpEndPoint)
                throw new ArgumentNullException(nameof(aIpEndPoint));

            if (IPEndPoint.MinPort > aIpEndPoint.Port || IPEndPoint.MaxPort < aIpEndPoint.Port)
                throw new ArgumentOutOfRangeException("port");

            string ipAddress = aIpEndPoint.Address.ToString();
            // The range check above keeps the port within 0 to 65535, so this cast never
            // truncates.
            UInt16 port = (UInt16)aIpEndPoint.Port;

            ApiManager.CheckErrorCode(NativeMethods.SR_API_ChangeSensorIpAddress(Handle, ipAddress, port));
        }

        #endregion Sensor Communication

        #region Firmware

        public void UpdateFirmware(string aFilename)
        {
            ApiManager.CheckErrorCode(NativeMethods.SR_API_UpdateSensorFirmware(Handle, aFilename));
        }

        #endregion Firmware

        #region DigitalIO

        public void SetDigitalOutput(DigitalOutput aChannel, Boolean aIsEnable)
        {
            ApiManager.CheckErrorCode(NativeMethods.SR_API_SetDigitalOutput(Handle, aChannel, aIsEnable));
        }

        public void SetOutputSignal(DigitalOutput aChannel, InternalSignal aInternalSignal, float aLengthInUS)
        {
            ApiManager.CheckErrorCode(NativeMethods.SR_API_SetOutputSignal(Handle, aChannel, aInternalSignal, aLengthInUS));
        }

        public void GetOutputSignal(DigitalOutput aChannel, out InternalSignal aOutInternalSignal, out float aOutLengthInUS)
        {
            ApiManager.CheckErrorCode(NativeMethods.SR_API_GetOutputSignal(Handle, aChannel, out aOutInternalSignal, out aOutLengthInUS));
        }

        #endregion DigitalIO

        #region Deprecated functions

        /// <deprecated>Use SetExposureDuration() instead.</deprecated>
        /// <summary>
        /// Sets the exposure time.
        /// </summary>
        /// <param name="aExposureIndex">Index of the exposure.</param>
        /// <param name="aExposureTimeInUS">The exposure time in micro seconds.</param>
        [Obsolete("Deprecated as of release 6.0, use SetExposureDuration() instead.")]
        public void SetExposureTime(int aExposureIndex, int aExposureTimeInUS)
        {
            ApiManager.CheckErrorCode(NativeMethods.SR_API_SetExposureTime(Handle, aExposureIndex, aExposureTimeInUS));
        }

        /// <deprecated>Use GetExposureDuration() instead.</deprecated>
        /// <summary>
        /// Gets the exposure time.
        /// </summary>
        /// <param name="aExposureIndex">Index of the exposure.</param>
        /// <returns>The exposure time in micro seconds.</returns>
        [Obsolete("Deprecated as of release 6.0, use GetExposureDuration() instead.")]
        public int GetExposureTime(int aExposureIndex)
        {
            int exposureTimeInUS = 0;

            ApiManager.CheckErrorCode(NativeMethods.SR_API_GetExposureTime(Handle, aExposureIndex, out exposureTimeInUS));

            return exposureTimeInUS;
        }

        /// <deprecated>Use SR_API_SetOutputSignal() instead.</deprecated>
        [Obsolete("Deprecated as of release 6.0, use SR_API_SetOutputSignal() instead.")]
        public void SetReadyForAcquisitionStatus(int aOutputChannel, bool aIsEnable)
        {
            ApiManager.CheckErrorCode(NativeMethods.SR_API_SetReadyForAcquisitionStatus(Handle, aOutputChannel, aIsEnable));
        }

        /// <deprecated>Use SR_API_GetOutputSignal() instead.</deprecated>
        [Obsolete("Deprecated as of release 6.0, use SR_API_GetOutputSignal() instead.")]
        public bool GetReadyForAcquisitionStatus(int aOutputChannel)
        {
            bool status = false;

            ApiManager.CheckErrorCode(NativeMethods.SR_API_GetReadyForAcquisitionStatus(Handle, aOutputChannel, out status));

            return status;
        }

        /// <deprecated>Use SetMetaDataLevel() instead.</deprecated>
        [Obsolete("Deprecated as of release 6.0, use SR_API_SetMetaDataLevel() instead.")]
        public void SetMetaDataExportEnabled(Boolean aIsEnable)
        {
            ApiManager.CheckErrorCode(NativeMethods.SR_API_SetMetaDataExportEnabled(Handle, aIsEnable));
        }

        #endregion  Deprecated functions

        #region Standard Implementation

        /// <summary>
        /// Checks the handle.
        /// </summary>
        /// <exception cref="ObjectDisposedException">
        /// Local sensor ptr is released.
        /// or
        /// Sensor has not been connected yet.
        /// </exception>
        private void CheckHandle()
        {
            // Every device call reads Handle, so this is the common precondition. After dispose it
            // throws ObjectDisposedException, and before the first successful connect it throws
            // the API exception with code -1006.
            if (mHasCleanedUp)
                throw new ObjectDisposedException(GetType().FullName);

            if (!mHasConnected)
                throw new ZendaDexApiException(ErrorCodes.ERR_SENSOR_NOT_CONNECTED);
        }

        #endregion

        /// <summary>
        /// Lazily caches one piece of device information. The native query runs only on the first
        /// read, and later reads return the cached value until ClearStaticInformation resets the
        /// slot. The first read goes through Handle, so it throws if the sensor has never connected
        /// or is disposed.
        /// </summary>
        private T GetOptional<T>(ref Optional<T> aOptional, Func<T> aFunction)
        {
            if (false == aOptional.HasValue)
            {
                // Converts the fetched value into the Optional slot, which is passed by reference
                // so the cache is written into StaticInformation itself.
                aOptional = (Optional<T>)aFunction.Invoke();
            }

            return aOptional.Value;
        }

        /// <summary>
        /// Resets every public field of StaticInformation whose type has a public parameterless
        /// method named Reset. A field added later is cleared automatically only if it meets both
        /// conditions.
        /// </summary>
        private void ClearStaticInformation()
        {
            Type type = mStaticInformation.GetType();

            if (null != type)
            {
                foreach (FieldInfo fieldInfo in type.GetFields())
                {
                    Type fieldType = fieldInfo.FieldType;
                    if (null != fieldType)
                    {
                        MethodInfo resetMethod = fieldType.GetMethod("Reset");
                        if (resetMethod != null)
                        {
                            // For a value-type field, GetValue returns a boxed copy. Reset acts on
                            // that box, so the box must be written back with SetValue. For a
                            // reference-type field the write-back stores the same reference again.
                            object value = fieldInfo.GetValue(mStaticInformation);
                            resetMethod.Invoke(value, null);
                            fieldInfo.SetValue(mStaticInformation, value);
                        }
                    }
                }
            }
        }
        #region private methods
        /// <summary>
        /// Called on connection established.
        /// </summary>
        private void OnConnectionEstablished()
        {
            // we have been connected
            mHasConnected = true;
            // set the internal state var
            mIsConnectionEstablished = true;

            OnConnected?.Invoke(this);
        }

        /// <summary>
        /// Called on connection lost.
        /// </summary>
        private void OnConnectionLost()
        {
            // set the internal state var
            mIsConnectionEstablished = false;

            // clear static information cuz we are probably gonna exchange the sensor
            ClearStaticInformation();

            OnDisconnected?.Invoke(this);
        }

        private void HandleIOChangedEvent(int aMsgData)
        {
            // extract input / output channels
            byte inputChannels = (byte)(aMsgData >> 8);
            byte outputChannels = (byte)(aMsgData);
            OnIOChanged?.Invoke(this, inputChannels, outputChannels);
        }

        /// <summary>
        /// Called on status message.
        /// </summary>
        /// <param name="aMsgType">The message type.</param>
        /// <param name="aSubMsgType">Type of the sub message.</param>
        /// <param name="aMsgData">The MSG data.</param>
        /// <param name="aMsg">The MSG.</param>
        private void OnStatusMessage(MessageType aMsgType, SubMessageType aSubMsgType, int aMsgData, string aMsg)
        {
            bool handlingDone = false;

            // Connection/Connection_SensorDisconnected means the link was lost, and Connection/Info_Status means
            // it was established. Data/Info_Status carries digital input/output state. Only these
            // three combinations are consumed here.
            switch (aMsgType)
            {
                case MessageType.Connection:
                    if (SubMessageType.Connection_SensorDisconnected == aSubMsgType)
                    {
                        // connection lost
                        OnConnectionLost();
                        handlingDone = true;
                    }
                    else if (SubMessageType.Info_Status == aSubMsgType)
                    {
                        // we have been connected
                        OnConnectionEstablished();
                        handlingDone = true;
                    }
                    break;
                case MessageType.Data:
                    if (SubMessageType.Info_Status == aSubMsgType)
                    {
                        HandleIOChangedEvent(aMsgData);
                        handlingDone = true;
                    }
                    break;
            }

            // Messages consumed above raise their dedicated event only and are never repeated on
            // OnMessage. Every other type and sub-type combination is forwarded to OnMessage
            // unchanged.
            if (!handlingDone)
            {
                OnMessage?.Invoke(this, aMsgType, aSubMsgType, aMsgData, aMsg);
            }
        }

        /// <summary>
        /// Gets the sensor from the native SRSensorT pointer.
        /// </summary>
        /// <param name="aSRSensorPtr">The sr sensor PTR.</param>
        /// <returns></returns>
        private static Sensor GetSensorFromSRSensorPtr(IntPtr aSRSensorPtr)
        {
            // Looks up the registered Sensor by the camera index stored in the native sensor
            // structure. Returns whatever SensorManager has for that index, which is null once the
            // sensor is unregistered.
            return SensorManager.GetSensorByCameraIndex(SRSensorSafeHandle.GetCameraIndex(aSRSensorPtr));
        }

        #endregion private methods
        #region Handler

        /// <summary>
        /// Called by api to inform the network layer about a status change or msg.
        /// </summary>
        /// <param name="aSensorPtr">The instance pointer that we gave in init.</param>
        /// <param name="aMsgType">Type of the msg.</param>
        /// <param name="aSubMsgType">Type of the sub msg.</param>
        /// <param name="aMsgData">The msg data.</param>
        /// <param name="aMsg">The msg.</param>
        internal static void HandleMessage(IntPtr aSensorPtr, MessageType aMsgType, SubMessageType aSubMsgType, Int32 aMsgData, string aMsg)
        {
            // The native pointer is mapped to a Sensor through its camera index. A sensor that is
            // no longer registered yields null, and the message is dropped.
            Sensor sensor = GetSensorFromSRSensorPtr(aSensorPtr);
            if (null != sensor)
            {
                sensor.OnStatusMessage(aMsgType, aSubMsgType, aMsgData, aMsg);
            }
        }

        /// <summary>
        /// Called by api to inform the network layer about a new captured live image.
        /// </summary>
        /// <param name="aSensorPtr">The instance pointer that we gave in init.</param>
        /// <param name="aImageDataType">The image data type.</param>
        /// <param name="aOriginX">The origin x.</param>
        /// <param name="aHeight">The height.</param>
        /// <param name="aWidth">The width.</param>
        /// <param name="aImageData">The image data.</param>
        internal static void HandleLiveImage(IntPtr aSensorPtr, ImageDataType aImageDataType, Int32 aOriginX, Int32 aHeight, Int32 aWidth, IntPtr aImageData)
        {
            Sensor sensor = SensorManager.GetSensorFromSRSensorPtr(aSensorPtr);
            if (null != sensor)
            {
                // The image pointer is passed straight through; no copy is made for this event.
                sensor.OnLiveImage?.Invoke(sensor, aOriginX, aWidth, aHeight, aImageData);
            }
        }

        /// <summary>
        /// Called by api to inform the network layer about a new captured profile image.
        /// </summary>
        /// <param name="aSensorPtr">The instance pointer that we gave in init.</param>
        /// <param name="aImageDataType">The image data type.</param>
        /// <param name="aOriginX">The origin x.</param>
        /// <param name="aHeight">The height.</param>
        /// <param name="aWidth">The width.</param>
        /// <param name="aProfileImageData">The profile image data.</param>
        /// <param name="aIntensityImageData">The intensity image data.</param>
        /// <param name="aLaserLineThicknessImageData">The laser line thickness image data.</param>
        /// <param name="aSizeOfExtendedData">Size of the extended data.</param>
        /// <param name="aExtendedDataBuffer">The extended data buffer.</param>
        internal static void HandlePilImage(IntPtr aSensorPtr, ImageDataType aImageDataType, Int32 aOriginX, Int32 aHeight, Int32 aWidth, IntPtr aProfileImageData,
                                            IntPtr aIntensityImageData, IntPtr aLaserLineThicknessImageData, Int32 aSizeOfExtendedData, IntPtr aExtendedDataBuffer)
        {
            Sensor sensor = SensorManager.GetSensorFromSRSensorPtr(aSensorPtr);
            if (null != sensor)
            {
                // Built before either subscriber check, so metadata is parsed on every profile
                // message. The same collection instance is passed to both the native and the
                // managed event.
                MetaDataCollection metaDataCollection = new MetaDataCollection(aExtendedDataBuffer, aSizeOfExtendedData, aHeight);

                // OnPilImageNative receives raw pointers and no managed copy is made for it.
                if (null != sensor.OnPilImageNative)
                {
                    sensor.OnPilImageNative?.Invoke(sensor, aImageDataType, aOriginX, aHeight, aWidth, aProfileImageData, aIntensityImageData, aLaserLineThicknessImageData, metaDataCollection);
                }

                // only convert if needed
                if (null != sensor.OnPilImage)
                {
                    ushort[] profileImageDataArray = null;
                    ushort[] intensityImageDataArray = null;
                    ushort[] laserLineThicknessImageDataArray = null;

                    // The element count is width times height. For example, 2048 by 1 gives 2048
                    // values per non-null channel.
                    int profileCount = aWidth * aHeight;

                    // A zero pointer yields a null array in the event rather than an empty one.
                    // The same holds for intensity and thickness.
                    if (IntPtr.Zero != aProfileImageData)
                    {
                        profileImageDataArray = new UInt16[profileCount];
                        // Marshal.Copy has no UInt16[] overload. The runtime lets a ushort[] be
                        // viewed as short[] through an object cast, so the raw 16-bit values land
                        // unchanged in the ushort array. A width of 2048 and a height of 1 copies
                        // 2048 elements, which is 4096 bytes.
                        Marshal.Copy(aProfileImageData, (object)profileImageDataArray as Int16[], 0, profileCount);
                    }

                    if (IntPtr.Zero != aIntensityImageData)
                    {
                        intensityImageDataArray = new UInt16[profileCount];
                        Marshal.Copy(aIntensityImageData, (object)intensityImageDataArray as Int16[], 0, profileCount);
                    }

                    if (IntPtr.Zero != aLaserLineThicknessImageData)
                    {
                        laserLineThicknessImageDataArray = new UInt16[profileCount];
                        Marshal.Copy(aLaserLineThicknessImageData, (object)laserLineThicknessImageDataArray as Int16[], 0, profileCount);
                    }
                    // Arrays for channels whose pointer was zero are passed as null.
                    sensor.OnPilImage?.Invoke(sensor, aImageDataType, aOriginX, aHeight, aWidth, profileImageDataArray, intensityImageDataArray, laserLineThicknessImageDataArray, metaDataCollection);
                }
            }
        }

        /// <summary>
        /// Called by api to inform the network layer about a new captured pointcloud.
        /// </summary>
        /// <param name="aSensorPtr">The instance pointer that we gave in init.</param>
        /// <param name="aImageDataType">The image data type.</param>
        /// <param name="aNumPoints">The number points.</param>
        /// <param name="aNumProfiles">The number profiles.</param>
        /// <param name="aPointCloudImageData">The point cloud image data.</param>
        /// <param name="aIntensityImageData">The intensity image data.</param>
        /// <param name="aLaserLineThicknessImageData">The laser line thickness image data.</param>
        /// <param name="aProfileIdx">Index of the profile.</param>
        /// <param name="aColumnIdx">Index of the column.</param>
        /// <param name="aSizeOfExtendedData">Size of the extended data.</param>
        /// <param name="aExtendedDataBuffer">The extended data buffer.</param>
        /// <returns></returns>
        internal static int HandlePointCloudImage(IntPtr aSensorPtr, ImageDataType aImageDataType, UInt32 aNumPoints, UInt32 aNumProfiles, Point3F[] aPointCloudImageData,
                                                  UInt16[] aIntensityImageData, UInt16[] aLaserLineThicknessImageData, IntPtr aProfileIdx, IntPtr aColumnIdx, Int32 aSizeOfExtendedData,
                                                  IntPtr aExtendedDataBuffer)
        {
            Sensor sensor = SensorManager.GetSensorFromSRSensorPtr(aSensorPtr);
            if (null != sensor)
            {
                // Metadata rows are counted by the number of profiles, not the number of points.
                MetaDataCollection metaDataCollection =
                    new MetaDataCollection(aExtendedDataBuffer, aSizeOfExtendedData, (int)aNumProfiles);
                sensor.OnPointCloudImage?.Invoke(sensor, aImageDataType, aNumPoints, aNumProfiles, aPointCloudImageData, aIntensityImageData, aLaserLineThicknessImageData, metaDataCollection);
            }

            // Always returns 0 to the native caller, whether or not a sensor was found or a
            // subscriber threw.
            return 0;
        }

        /// <summary>
        /// Called by api to inform the network layer about a new captured Z-image.
        /// </summary>
        /// <param name="aSensorPtr">The instance pointer that we gave in init.</param>
        /// <param name="aImageDataType">The image data type.</param>
        /// <param name="aHeight">The height.</param>
        /// <param name="aWidth">The width.</param>
        /// <param name="aVerticalRes">The vertical resolution.</param>
        /// <param name="aHorizontalRes">The horizontal resolution.</param>
        /// <param name="aZMapImageData">The z map image data.</param>
        /// <param name="aIntensityImageData">The intensity image data.</param>
        /// <param name="aLaserLineThicknessImageData">The laser line thickness image data.</param>
        /// <param name="aOriginYMillimeters">The origin y in millimeters.</param>
        internal static void HandleZilImage(IntPtr aSensorPtr, ImageDataType aImageDataType, Int32 aHeight, Int32 aWidth, float aVerticalRes,
                                            float aHorizontalRes, IntPtr aZMapImageData, IntPtr aIntensityImageData, IntPtr aLaserLineThicknessImageData,
                                            float aOriginYMillimeters)
        {
            Sensor sensor = SensorManager.GetSensorFromSRSensorPtr(aSensorPtr);
            if (null != sensor)
            {
                // Raised before the managed copy is made, with the native pointers exactly as
                // received.
                sensor.OnZilImageNative?.Invoke(sensor, aImageDataType, aHeight, aWidth, aVerticalRes, aHorizontalRes, aZMapImageData, aIntensityImageData, aLaserLineThicknessImageData, aOriginYMillimeters);

                // As with profile images, the managed copies are made only when OnZilImage has
                // subscribers.
                if (null != sensor.OnZilImage)
                {
                    ushort[] zMapImageDataArray = null;
                    ushort[] intensityImageDataArray = null;
                    ushort[] laserLineThicknessImageDataArray = null;

                    // Pixel count is width times height, the same for each of the three channels.
                    int numberOfPixels = aWidth * aHeight;

                    if (IntPtr.Zero != aZMapImageData)
                    {
                        zMapImageDataArray = new UInt16[numberOfPixels];
                        // Same reinterpretation as the profile copy: the ushort[] is passed as
                        // short[] because Marshal.Copy has no UInt16[] overload. With width 1500
                        // and height 400, 600,000 elements are copied.
                        Marshal.Copy(aZMapImageData, (object)zMapImageDataArray as Int16[], 0, numberOfPixels);
                    }

                    if (IntPtr.Zero != aIntensityImageData)
                    {
                        intensityImageDataArray = new UInt16[numberOfPixels];
                        Marshal.Copy(aIntensityImageData, (object)intensityImageDataArray as Int16[], 0, numberOfPixels);
                    }

                    if (IntPtr.Zero != aLaserLineThicknessImageData)
                    {
                        laserLineThicknessImageDataArray = new UInt16[numberOfPixels];
                        Marshal.Copy(aLaserLineThicknessImageData, (object)laserLineThicknessImageDataArray as Int16[], 0, numberOfPixels);
                    }

                    // Arrays for channels whose pointer was zero are passed as null.
                    sensor.OnZilImage?.Invoke(sensor, aImageDataType, aHeight, aWidth, aVerticalRes, aHorizontalRes, zMapImageDataArray, intensityImageDataArray, laserLineThicknessImageDataArray, aOriginYMillimeters);
                }
            }
        }

        /// <summary>
        /// Logs temperature data periodically at given interval.
        /// </summary>
        /// <param name="aSensorPtr">The sensor ptr.</param>
        /// <param name="aNumberOfTemperatureData">Number of temperature data.</param>
        /// <param name="aTemperatureDataArray">The temperature data array.</param>
        /// <param name="aUserObject">A pointer to user data.</param>
        private static void HandleTemperatureDataLogging(IntPtr aSensorPtr, UInt32 aNumberOfTemperatureData, TemperatureData[] aTemperatureDataArray, IntPtr aUserObject)
        {
            // A callback for an unregistered sensor is ignored. The native user-data pointer is
            // not used, because the instance is found through the sensor pointer.
            Sensor sensor = SensorManager.GetSensorFromSRSensorPtr(aSensorPtr);

            if (null != sensor)
            {
                OnTemperatureDataLoggingDelegate callback = null;
                object userData = null;

                // The callback and user data are copied under the lock and invoked outside it. A
                // slow user callback therefore does not block a concurrent
                // StartTemperatureDataLogging waiting for the lock.
                lock (sensor.mTemperatureDataLogging.mLock) // inform the internal handler
                {
                    callback = sensor.mTemperatureDataLogging.mCallback;
                    userData = sensor.mTemperatureDataLogging.mUserData;
                }

                // No managed callback set means the tick is dropped without converting data.
                if (null != callback)
                {
                    // convert to temperature measurement
                    TemperatureMeasurement[] temperatureMeasurements = new TemperatureMeasurement[aNumberOfTemperatureData];
                    // The loop trusts aNumberOfTemperatureData not to exceed the array length. A
                    // larger count throws IndexOutOfRangeException from inside the native
                    // callback.
                    for (UInt32 i = 0u; i < aNumberOfTemperatureData; ++i)
                    {
                        // Each entry keeps its own temperature sensor index, so the output order
                        // follows the native array, not the sensor index.
                        TemperatureData temperaturedata = aTemperatureDataArray[i];
                        temperatureMeasurements[i] = new TemperatureMeasurement(sensor, temperaturedata.TemperatureSensorIndex, temperaturedata.TemperatureValue);
                    }

                    // Invoked on the thread that delivers the native callback, outside the lock.
                    callback(sensor, temperatureMeasurements, userData);
                }
            }
        }

        #endregion Handler

        #region Delegates

        #region OnMessage

        public delegate void OnMessageDelegate(Sensor aSensor, MessageType aMsgType, SubMessageType aSubMsgType, int aMsgData, String aMsg);

        #endregion OnMessage

        #region OnConnected

        public delegate void OnConnectedDelegate(Sensor aSensor);

        #endregion OnConnected

        #region OnDisconnected

        public delegate void OnDisconnectedDelegate(Sensor aSensor);

        #endregion OnDisconnected

        #region OnLiveImage

        public delegate void OnLiveImageDelegate(Sensor aSensor, int aOriginX, int aWidth, int aHeight, IntPtr aImageDataPtr);

        #endregion OnLiveImage

        #region OnPilImageNativeDelegate

        public delegate void OnPilImageNativeDelegate(Sensor aSensor, ImageDataType aImageDataType, int aOriginX, int aHeight, int aWidth,
                                  IntPtr aProfileImageData, IntPtr aIntensityImageData, IntPtr aLaserLineThicknessImageData, MetaDataCollection aMetaDataCollection);

        #endregion OnPilImageNativeDelegate

        #region OnPilImageDelegate

        public delegate void OnPilImageDelegate(Sensor aSensor, ImageDataType aImageDataType, int aOriginX, int aHeight, int aWidth,
                                  UInt16[] aProfileImageData, UInt16[] aIntensityImageData, UInt16[] aLaserLineThicknessImageData, MetaDataCollection aMetaDataCollection);

        #endregion OnPilImageDelegate

        #region OnPointCloudImageDelegate

        public delegate void OnPointCloudImageDelegate(Sensor aSensor, ImageDataType aImageDataType, UInt32 aNumPoints, UInt32 aNumProfiles, Point3F[] aPointCloudImageData,
            UInt16[] aIntensityImageData, UInt16[] aLaserLineThicknessImageData, MetaDataCollection aMetaDataCollection);

        #endregion OnPointCloudImageDelegate

        #region OnZilImageNative
        public delegate void OnZilImageNativeDelegate(Sensor aSensor, ImageDataType aImageDataType, int aHeight, int aWidth, float aVerticalRes,
                                  float aHorizontalRes, IntPtr aZMapImageData, IntPtr aIntensityImageData, IntPtr aLaserLineThicknessImageData, float aOriginYMillimeters);

        #endregion OnZilImageNative

        #region OnZilImage

        public delegate void OnZilImageDelegate(Sensor aSensor, ImageDataType aImageDataType, int aHeight, int aWidth, float aVerticalRes,
                                  float aHorizontalRes, ushort[] aZMapImageData, ushort[] aIntensityImageData, ushort[] aLaserLineThicknessImageData, float aOriginYMillimeters);

        #endregion OnZilImage

        #region OnTemperatureDataLogging

        /// <summary>
        /// Called on receiving temperature measurements.
        /// </summary>
        /// <param name="aSensor">The sensor.</param>
        /// <param name="aTemperatureMeasurements">The temperature measurements.</param>
        /// <param name="aUserData">User data.</param>
        public delegate void OnTemperatureDataLoggingDelegate(Sensor aSensor, TemperatureMeasurement[] aTemperatureMeasurements, object aUserData);

        #endregion OnTemperatureDataLogging

        #region On IO Changed
        /// <summary>
        /// Represents the method that handles the IO Changed event
        /// </summary>
        /// <param name="aSensor"></param>
        /// <param name="aInputFlags"></param>
        /// <param name="aOutputFlags"></param>
        public delegate void OnIOChangedDelegate(Sensor aSensor, Byte aInputFlags, Byte aOutputFlags);
        #endregion On IO Changed
        #endregion Delegates

        #region StaticInformation
        /// <summary>
        /// Class representing static information about the sensor
        /// </summary>
        private class StaticInformation
        {
            public Optional<string> mModelName;
            public Optional<string> mPartNumber;
            public Optional<UInt16> mPartNumberRevision;
            public Optional<string> mSerialNumber;
            public Optional<string> mFirmwareVersion;
            public Optional<Point2I> mOrigin;
            public Optional<Size2I> mGranularity;
            public Optional<Size2I> mMaxDimensions;
            public Optional<double> mMinExpTimeInMS;
            public Optional<double> mMaxExpTimeInMS;
            public Optional<ExposureTimeRange> mExposureDurationRange;
            public Optional<UInt64> mTimestampPeriod;
        }

        #endregion StaticInformation

        #region Events

        public event OnMessageDelegate OnMessage;

        public event OnConnectedDelegate OnConnected;

        public event OnDisconnectedDelegate OnDisconnected;

        public event OnIOChangedDelegate OnIOChanged;

        public event OnLiveImageDelegate OnLiveImage;

        public event OnPilImageNativeDelegate OnPilImageNative;

        public event OnPilImageDelegate OnPilImage;

        public event OnPointCloudImageDelegate OnPointCloudImage;

        public event OnZilImageNativeDelegate OnZilImageNative;

        public event OnZilImageDelegate OnZilImage;

        #endregion Events
    }
}
