/*
 * Names integer result codes as constants: zero is success and every other value is negative. The
 * codes are banded by magnitude: general failures from -1 to -20, -100 for a parameter, sensor
 * state and argument checks from -999 to -1060, the ALG, MSR, GEO and IPR groups at -11000 to
 * -14000, per-setting checks from -20001 to -20500, and logging at -500100. Each const is copied
 * into the code that reads it at compile time.
 */
namespace ZendaDex.Api
{
    internal static class ErrorCodes
    {
        /// <summary>
        /// The only non-negative constant. A test of result &lt; 0 tells any listed failure from
        /// success, while equality is needed to tell failures apart.
        /// </summary>
        internal const int ERR_SUCCESS = 0;
        /// <summary>
        /// General codes run from -1 to -12, with no constant for -7.
        /// </summary>
        internal const int ERR_SRSENSOR_NULLPOINTER = -1;
        internal const int ERR_ARG_NULLPOINTER = -2;
        internal const int ERR_MEMORY_ALLOCATION_FAILED = -3;
        internal const int ERR_FILE_READ_FAILED = -4;
        internal const int ERR_FUNCTION_NOT_SUCCESSFUL = -5;
        internal const int ERR_FILE_WRITE_FAILED = -6;
        internal const int ERR_INVALID_FILENAME_OR_PATH = -8;
        internal const int ERR_INVALID_FILETYPE = -9;
        internal const int ERR_FIRMWARE_NOT_COMPATIBLE_WITH_SENSOR_SERIES = -10;
        internal const int ERR_FUNCTION_NOT_AVAILABLE = -11;
        internal const int ERR_MISSING_LICENSE = -12;

        /// <summary>
        /// The only code between -12 and -100.
        /// </summary>
        internal const int ERR_SR_API_BUFFER_OVERFLOW = -20;

        /// <summary>
        /// The only code between -20 and -999.
        /// </summary>
        internal const int ERR_INVALID_PARAMETER = -100;

        /// <summary>
        /// The sensor state block starts at -999 and continues from -1000 downward. -1001 has no
        /// constant, so the codes jump from -1000 to -1002.
        /// </summary>
        internal const int ERR_NOT_INITALIZED = -999;
        internal const int ERR_ALREADY_INITALIZED = -1000;
        internal const int ERR_SENSOR_NUMBER_OUT_OF_RANGE = -1002;
        internal const int ERR_SENSOR_ACTIVE = -1003;
        internal const int ERR_SENSOR_NOT_ACTIVE = -1004;
        internal const int ERR_SENSOR_NOT_DISCONNECTED = -1005;
        internal const int ERR_SENSOR_NOT_CONNECTED = -1006;

        /// <summary>
        /// -1007 and -1008 have no constant, nor do -1010 and -1011 before the next code.
        /// </summary>
        internal const int ERR_NR_USERCB_MAX = -1009;

        internal const int ERR_NOT_VALID_CB_TYPE = -1012;

        internal const int ERR_NO_MPAR_AVAILABLE = -1013;
        internal const int ERR_NO_SYSPAR_AVAILABLE = -1014;

        /// <summary>
        /// Codes -1015 to -1020 run without gaps: network address checks first, then image width,
        /// height and origin.
        /// </summary>
        internal const int ERR_IP_OR_PORT_IS_ZERO = -1015;
        internal const int ERR_IP_IS_INVALID = -1016;

        internal const int ERR_WIDTH_IS_ZERO = -1017;
        internal const int ERR_HEIGHT_IS_ZERO = -1018;
        internal const int ERR_ORIGIN_X_RANGE_ERROR = -1019;
        internal const int ERR_ORIGIN_Y_RANGE_ERROR = -1020;

        /// <summary>
        /// -1022, -1024 and -1025 have no constant in this block.
        /// </summary>
        internal const int ERR_NEGATIVE_SENSOR_INDEX_NOT_ALLOWED = -1021;
        internal const int ERR_SENSOR_INDEX_GREATER_THAN_MAX_SENSOR_SUPPORTED = -1023;
        internal const int ERR_VALUES_OUT_OF_RANGE = -1026;

        /// <summary>
        /// From here the block is sparse: -1033, -1046, -1053 and -1060 are its only remaining
        /// codes.
        /// </summary>
        internal const int ERR_CALIBRATION_FILE_NOT_COMPATIBLE_WITH_SENSOR_SERIES = -1033;

        internal const int ERR_PARAMAETER_SET_NOT_INITIALIZED = -1046;

        internal const int ERR_CALIBRATION_FILE_NOT_PRESENT_ON_SENSOR = -1053;

        internal const int ERR_MULTI_EXPOSURE_IMAGE_ACQUISITION_TYPE_MISMATCH = -1060;

        /// <summary>
        /// Each of the ALG, MSR, GEO and IPR groups puts its general failure on a base ending in
        /// 000, and its specific codes count down by one from that base.
        /// </summary>
        internal const int ERR_ALG_GENERAL = -11000;
        internal const int ERR_ALG_FILE_INPUT = -11001;
        internal const int ERR_ALG_FILE_OUTPUT = -11002;
        internal const int ERR_ALG_ASSERTION = -11003;
        internal const int ERR_ALG_DATA_TYPE_NOT_SUPPORTED = -11004;
        internal const int ERR_ALG_INVALID_PARAMETER_VALUE = -11005;
        internal const int ERR_ALG_DIVISION_BY_ZERO = -11006;

        /// <summary>
        /// MSR codes run without gaps from -12000 to -12023.
        /// </summary>
        internal const int ERR_MSR_GENERAL = -12000;
        internal const int ERR_MSR_XML_INVALID_FORMAT = -12001;
        internal const int ERR_MSR_INVALID_RESOLUTION = -12002;
        internal const int ERR_MSR_INVALID_NUMBER_OF_SENSORS = -12003;
        internal const int ERR_MSR_INVALID_SENSOR_ID = -12004;
        internal const int ERR_MSR_INVALID_ARTIFACT = -12005;
        internal const int ERR_MSR_POINT_CLOUD_DATA_INVALID = -12006;
        internal const int ERR_MSR_NOT_ENOUGH_SPHERES_DETECTED = -12007;
        internal const int ERR_MSR_TOO_MANY_SPHERES_DETECTED = -12008;
        internal const int ERR_MSR_INVALID_SPHERE_FIT = -12009;
        internal const int ERR_MSR_NO_PLANE_DETECTED = -12010;
        internal const int ERR_MSR_REGISTRATION_DATA_INVALID = -12011;
        internal const int ERR_MSR_INVALID_TRANSPORT_RESOLUTION = -12012;
        internal const int ERR_MSR_PART_NUMBER_INVALID = -12013;
        internal const int ERR_MSR_TRANSPORT_RESOLUTION_INVALID = -12014;
        internal const int ERR_MSR_ROI_WIDTH_INVALID = -12015;
        internal const int ERR_MSR_NUMBER_OF_PROFILES_INVALID = -12016;
        internal const int ERR_MSR_POINTCLOUD_SIZE_INVALID = -12017;
        internal const int ERR_MSR_NOT_ENABLED = -12018;
        internal const int ERR_MSR_SENSOR_FOV_TOO_SMALL = -12019;
        internal const int ERR_MSR_SENSOR_FOV_TOO_LARGE = -12020;

        internal const int ERR_MSR_INTENSITY_DATA_INVALID = -12021;
        internal const int ERR_MSR_LASERLINETHICKNESS_DATA_INVALID = -12022;
        internal const int ERR_MSR_NOT_MATCHING_PROFILE_NUMBER = -12023;

        internal const int ERR_GEO_GENERAL = -13000;
        internal const int ERR_GEO_INSUFFICIENT_DATA = -13001;

        internal const int ERR_IPR_GENERAL = -14000;
        internal const int ERR_IPR_INVALID_IMAGE_HEADER = -14001;
        internal const int ERR_IPR_INVALID_IMAGE_SIZE = -14002;

        /// <summary>
        /// The -20000 block has no general code. It steps in tens per setting family: ROI -20001 to
        /// -20009, gain -20010, exposure -20020 to -20024, start trigger -20030 to -20032, data
        /// trigger -20040 to -20046.
        /// </summary>
        internal const int ERR_ROI_WIDTH_OUT_OF_RANGE = -20001;
        internal const int ERR_ROI_HEIGHT_OUT_OF_RANGE = -20002;
        internal const int ERR_ROI_WIDTH_GRANURALITY_INVALID = -20003;
        internal const int ERR_ROI_HEIGHT_GRANURALITY_INVALID = -20004;
        internal const int ERR_ROI_ORIGINX_GRANURALITY_INVALID = -20005;
        internal const int ERR_ROI_ORIGINX_OUT_OF_RANGE = -20006;
        internal const int ERR_ROI_ORIGINY_GRANURALITY_INVALID = -20007;
        internal const int ERR_ROI_ORIGINY_OUT_OF_RANGE = -20008;
        internal const int ERR_ROI_INDEX_NOT_SUPPORTED = -20009;
        internal const int ERR_GAIN_OUT_OF_RANGE = -20010;
        internal const int ERR_EXPOSURE1_OUT_OF_RANGE = -20020;
        internal const int ERR_EXPOSURE2_OUT_OF_RANGE = -20021;
        internal const int ERR_EXPOSURE2_NOT_ENABLED = -20022;
        internal const int ERR_EXPOSURE_INDEX_NOT_SUPPORTED = -20023;
        internal const int ERR_EXPOSURE_OUT_OF_RANGE = -20024;
        internal const int ERR_START_TRIGGER_SOURCE_OUT_OF_RANGE = -20030;
        internal const int ERR_START_TRIGGER_CONDITION_OUT_OF_RANGE = -20031;
        internal const int ERR_START_TRIGGER_ENABLE_OUT_OF_RANGE = -20032;
        internal const int ERR_DATA_TRIGGER_MODE_OUT_OF_RANGE = -20040;
        internal const int ERR_DATA_TRIGGER_SOURCE_OUT_OF_RANGE = -20041;
        internal const int ERR_DATA_TRIGGER_EDGE_OUT_OF_RANGE = -20042;
        internal const int ERR_DATA_TRIGGER_FREQUENCY_OUT_OF_RANGE = -20043;
        internal const int ERR_DATA_TRIGGER_DIVIDER_OUT_OF_RANGE = -20044;
        internal const int ERR_DATA_TRIGGER_DELAY_OUT_OF_RANGE = -20045;
        internal const int ERR_DATA_TRIGGER_DIRECTION_OUT_OF_RANGE = -20046;
        /// <summary>
        /// Output, internal signal and input take -20050 to -20052, laser settings -20060 to
        /// -20063, and acquisition -20070 to -20072.
        /// </summary>
        internal const int ERR_OUTPUT_CHANNEL_OUT_OF_RANGE = -20050;
        internal const int ERR_INTERNAL_SIGNAL_NOT_AVAILABLE = -20051;
        internal const int ERR_INPUT_CHANNEL_OUT_OF_RANGE = -20052;
        internal const int ERR_LASER_MODE_OUT_OF_RANGE = -20060;
        internal const int ERR_LASER_BRIGHTNESS_OUT_OF_RANGE = -20061;
        internal const int ERR_LASER_POWER_OUT_OF_RANGE = -20062;
        internal const int ERR_3D_LASER_LINE_THRESHOLD_OUT_OF_RANGE = -20063;
        internal const int ERR_ACQUISITION_DATA_TYPE_INVALID = -20070;
        internal const int ERR_ACQUISITION_MODE_INVALID = -20071;
        internal const int ERR_SR_API_LIVE_IMAGE_FLAG_IS_NOT_EXCLUSIVE = -20072;
        /// <summary>
        /// The tens steps continue: -20080 profiles, -20090 Z map resolution, -20100 network,
        /// -20110 reflection filter, -20130 Z map size, -20150 calibration, -20160 smoothing and
        /// -20170 connection. -20120 and -20140 have no codes.
        /// </summary>
        internal const int ERR_NUMBER_OF_PROFILES_TO_CAPTURE_INVALID = -20080;

        internal const int ERR_PROFILE_PACKET_SIZE_INVALID = -20081;

        internal const int ERR_ZMAP_VERTICAL_RESOLUTION_OUT_OF_RANGE = -20090;
        internal const int ERR_ZMAP_LATERAL_RESOLUTION_OUT_OF_RANGE = -20091;
        internal const int ERR_IPADDRESS_INVALID = -20100;
        internal const int ERR_PORTNUMBER_INVALID = -20101;
        internal const int ERR_REFLECTIONFILTER_ENABLE_OUT_OF_RANGE = -20110;
        internal const int ERR_REFLECTIONFILTER_ALGORITHM_OUT_OF_RANGE = -20111;
        internal const int ERR_REFLECTIONFILTER_SEARCHAREA_OUT_OF_RANGE = -20112;
        internal const int ERR_REFLECTIONFILTER_SEARCHAREA_INVALID = -20113;
        internal const int ERR_ZMAP_WIDTH_INVALID = -20130;
        internal const int ERR_ZMAP_HEIGHT_INVALID = -20131;
        internal const int ERR_CALIBRATION_FILE_NOT_LOADED = -20150;
        internal const int ERR_SR_API_CALIBRATION_FILE_HAS_NO_X_ENHANCEMENT = -20151;

        internal const int ERR_SMOOTHEN_PRESET_INVALID = -20160;

        /// <summary>
        /// -20170 to -20174 run without gaps.
        /// </summary>
        internal const int ERR_CONNECTION_TIMEOUT = -20170;
        internal const int ERR_CONNECTION_TIMEOUT_INVALID = -20171;
        internal const int ERR_PART_NUMBER_INVALID = -20172;
        internal const int ERR_SENSOR_CONFIG_P_AND_HIGHACCURACCY = -20173;
        internal const int ERR_SENSOR_ALREADY_CONNECTED = -20174; 

        /// <summary>
        /// Outside the tens pattern, -20200 and -20500 each stand as single codes.
        /// </summary>
        internal const int ERR_BINNING_MODE_NOT_SUPPORTED = -20200;

        internal const int ERR_DATA_TYPE_MISMATCH = -20500;

        /// <summary>
        /// Logging codes sit far below every other band, at -500100 to -500102.
        /// </summary>
        internal const int ERR_LOG_FAILED_TO_CREATE_CONSOLESINK = -500100;
        internal const int ERR_LOG_FAILED_TO_CREATE_FILESINK = -500101;
        internal const int ERR_LOG_FAILED_TO_ADD_SINK = -500102;

    }
}
