/*
 * Public enumerations. DiscoveryEventType, ImageDataType and MessageType arrive as parameters of
 * the callback delegates, so native code hands over raw integers and each member's number,
 * explicit or implied, decides which value it matches.
 */
using System;

namespace ZendaDex.Api
{
    public enum DiscoveryEventType
    {
        AddSensor,
        RemoveSensor,
    }

    /// <summary>
    /// Uncalibrated channels use bits 0 to 2, calibrated bits 4 to 6 and point cloud bits 8 to 10,
    /// each ordered P or Z, then I, then L. Bits 3, 7 and 11 have no member. Combined members are
    /// ORs, for example CalibratedZIL = 16 | 32 | 64 = 112.
    /// </summary>
    [Flags]
    public enum AcquisitionImageTypeFlags : uint
    {
        UncalibratedP = (1 << 0),
        UncalibratedI = (1 << 1),
        UncalibratedL = (1 << 2),
        UncalibratedPI = UncalibratedP | UncalibratedI,
        UncalibratedPL = UncalibratedP | UncalibratedL,
        UncalibratedPIL = UncalibratedP | UncalibratedI | UncalibratedL,

        CalibratedZ = (1 << 4),
        CalibratedI = CalibratedZ << 1,
        CalibratedL = CalibratedZ << 2,
        CalibratedZI = CalibratedZ | CalibratedI,
        CalibratedZL = CalibratedZ | CalibratedL,
        CalibratedZIL = CalibratedZ | CalibratedI | CalibratedL,

        PointCloudP = (1 << 8),
        PointCloudI = PointCloudP << 1,
        PointCloudL = PointCloudP << 2,
        PointCloudPI = PointCloudP | PointCloudI,
        PointCloudPL = PointCloudP | PointCloudL,
        PointCloudPIL = PointCloudP | PointCloudI | PointCloudL,

        LiveImage = (1 << 12),
    }

    public enum ImageDataType
    {
        Invalid = -1,

        LiveImage = 0,

        Profile = 1,
        Intensity = 2,
        /// <summary>
        /// Implied values: this member is 3, and ZMap after ProfileIntensity = 9 becomes 10, then
        /// 11, 12 and PointCloud 13. No member is 4 to 8, and adding a member before an implied one
        /// shifts every value after it.
        /// </summary>
        ProfileIntensityLaserLineThickness,
        ProfileIntensity = 9,
        ZMap,
        ZMapIntensity,
        ZMapIntensityLaserLineThickness,
        PointCloud,
    }

    /// <summary>
    /// Numbered apart from ImageDataType (ZMap is 4 here but 10 there), so a cast between the two
    /// enums does not pair like-named members.
    /// </summary>
    public enum ImageAcquisitionType
    {
        Profile = 0,
        ProfileIntensityLaserLineThickness = 2,
        ZMap = 4,
        ZMapIntensityLaserLineThickness = 6,
        LiveImage = 7,
        PointCloud = 8,
    };

    public enum InternalSignal
    {
        StaticLow = 0,
        StaticHigh = 1,
        ExposureActive = 2,
        ExposureFeedback = 3,
        ExposureInclusiveLaserWarmup = 4,
        ProfileInProgress = 5,
        SequenceInProgress = 6,
        InternalFreq = 7,
        ExternalInputSignal = 8,
        DualSlope = 9,
        DualSlopeInv = 10,
        DualSlopePulse = 11,
        TrippleSlope = 12,
        TrippleSlopeInv = 13,
        TrippleSlopePulse = 14,
        PLCSequenceReady = 15,
        PLCSequenceBusy = 16,
        PLCDatatriggerReady = 17,
        PLCDatatriggerBusy = 18,
        DifferentialTrigger = 19,
        OnFirstExposure = 20,
    }

    public enum AcquisitionMode
    {
        Snapshot = 0,
        RepeatSnapshot,
    };

    public enum DataTriggerMode
    {
        FreeRunning = 0,
        Internal,
        External
    };

    public enum DataGeneration3DModeType
    {
        Unknown = -1,
        Default = 0,
        TopEdgeOfLaserLine = 1,
        BottomEdgeOfLaserLine = 2
    }

    /// <summary>
    /// The numbers do not follow the input index: Input0 is -1, Input1 0, Input2 1, Combined 2 and
    /// QuadEncoder 4, and no member is 3. default(DataTriggerSource) is Input1.
    /// </summary>
    public enum DataTriggerSource
    {
        Input0 = -1,
        Input1 = 0,
        Input2,
        Combined,
        QuadEncoder = 4
    }

    public enum DigitalOutput
    {
        Channel1 = 0,
        Channel2,
    }


    /// <summary>
    /// Starts at 1 (Connection 1, Info 2, Error 3, Data 4), so default(MessageType), which is 0,
    /// matches no member.
    /// </summary>
    public enum MessageType
    {
        Connection = 1,
        Info,
        Error,
        Data,
    }

    public enum LaserMode
    {
        PulsedMode = 0,
        ContinousMode,
    };

    public enum LaserSafetyMode
    {
        Invalid = -1,
        None = 0,
        Software = 1,
        Hardware = 2,
    };

    public enum MetaDataLevel
    {
        Off,
        Basic,
        Version2,
    };

    public enum MultiExposureMergeModeOptimalValueType
    {
        LaserLineThickness = 0,
        Intensity,
    }

    public enum MultipleExposureMergeModeType
    {
        Merge,
        NoMerge,
        NoMergeWithPrune,
        HighAccuracyPointSelector,
        HighAccuracyProfileSelector
    };

    public enum BinningMode
    {
        Off = 0,
        X2 = 1
    };

}
