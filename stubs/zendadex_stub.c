/*
 * STAND-IN for the maker's native library ZendaDex_api-x64.dll and for the sensors it talks to.
 * It is not the real library: the real one and the devices cannot be had here. It was written from
 * the callers in src/ only and simulates two laser-line profile sensors on this machine
 * (127.0.0.1 port 40 and port 41). It never opens a socket. Built by stubs/Stub.targets into
 * libZendaDex_api-x64.dll.so beside the program that loads it.
 *
 * Results are 0 for success or a negative code of src/errorcodes.cs. The API part (logging,
 * discovery, Z-map, filters, parameter-set and calibration files) does its real work; the sensors
 * are plain simulations of one fixed scene (see "Simulated scene" below).
 * Each API session (SR_API_Initalize) starts with both simulated sensors in their initial state.
 */
#define _GNU_SOURCE
#include <arpa/inet.h>
#include <dlfcn.h>
#include <errno.h>
#include <math.h>
#include <pthread.h>
#include <stddef.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

#define EXPORT __attribute__((visibility("default")))

/* error codes of src/errorcodes.cs */
enum {
	ERR_SUCCESS = 0, ERR_SRSENSOR_NULLPOINTER = -1, ERR_ARG_NULLPOINTER = -2, ERR_FILE_READ_FAILED = -4,
	ERR_FILE_WRITE_FAILED = -6, ERR_INVALID_FILETYPE = -9, ERR_FUNCTION_NOT_AVAILABLE = -11,
	ERR_SR_API_BUFFER_OVERFLOW = -20, ERR_INVALID_PARAMETER = -100, ERR_NOT_INITALIZED = -999,
	ERR_ALREADY_INITALIZED = -1000, ERR_SENSOR_NUMBER_OUT_OF_RANGE = -1002, ERR_SENSOR_NOT_CONNECTED = -1006,
	ERR_VALUES_OUT_OF_RANGE = -1026, ERR_PARAMAETER_SET_NOT_INITIALIZED = -1046,
	ERR_ROI_WIDTH_OUT_OF_RANGE = -20001, ERR_ROI_HEIGHT_OUT_OF_RANGE = -20002, ERR_ROI_ORIGINX_OUT_OF_RANGE = -20006,
	ERR_ROI_ORIGINY_OUT_OF_RANGE = -20008, ERR_ROI_INDEX_NOT_SUPPORTED = -20009,
	ERR_EXPOSURE_INDEX_NOT_SUPPORTED = -20023, ERR_EXPOSURE_OUT_OF_RANGE = -20024,
	ERR_OUTPUT_CHANNEL_OUT_OF_RANGE = -20050, ERR_LASER_BRIGHTNESS_OUT_OF_RANGE = -20061,
	ERR_SR_API_LIVE_IMAGE_FLAG_IS_NOT_EXCLUSIVE = -20072, ERR_NUMBER_OF_PROFILES_TO_CAPTURE_INVALID = -20080,
	ERR_PROFILE_PACKET_SIZE_INVALID = -20081, ERR_ZMAP_VERTICAL_RESOLUTION_OUT_OF_RANGE = -20090,
	ERR_ZMAP_LATERAL_RESOLUTION_OUT_OF_RANGE = -20091, ERR_IPADDRESS_INVALID = -20100,
	ERR_CALIBRATION_FILE_NOT_LOADED = -20150, ERR_SR_API_CALIBRATION_FILE_HAS_NO_X_ENHANCEMENT = -20151,
	ERR_SMOOTHEN_PRESET_INVALID = -20160, ERR_CONNECTION_TIMEOUT = -20170, ERR_SENSOR_ALREADY_CONNECTED = -20174,
	ERR_BINNING_MODE_NOT_SUPPORTED = -20200, ERR_LOG_FAILED_TO_CREATE_FILESINK = -500101,
};

static const struct { int code; const char *text; } sErrorTexts[] = {
	{ ERR_SUCCESS, "Success" },
	{ ERR_SRSENSOR_NULLPOINTER, "The sensor pointer is null" },
	{ ERR_ARG_NULLPOINTER, "An argument pointer is null" },
	{ ERR_FILE_READ_FAILED, "The file could not be read" },
	{ ERR_FILE_WRITE_FAILED, "The file could not be written" },
	{ ERR_INVALID_FILETYPE, "The file is not of the expected type" },
	{ ERR_FUNCTION_NOT_AVAILABLE, "The function is not available" },
	{ ERR_SR_API_BUFFER_OVERFLOW, "The buffer is too small; the required size was returned" },
	{ ERR_INVALID_PARAMETER, "Invalid parameter" },
	{ ERR_NOT_INITALIZED, "The API is not initialized" },
	{ ERR_ALREADY_INITALIZED, "The API is already initialized" },
	{ ERR_SENSOR_NUMBER_OUT_OF_RANGE, "No more sensors can be handled" },
	{ ERR_SENSOR_NOT_CONNECTED, "The sensor is not connected" },
	{ ERR_VALUES_OUT_OF_RANGE, "A value is out of range" },
	{ ERR_PARAMAETER_SET_NOT_INITIALIZED, "No parameter set has been loaded" },
	{ ERR_ROI_WIDTH_OUT_OF_RANGE, "The region width is out of range" },
	{ ERR_ROI_HEIGHT_OUT_OF_RANGE, "The region height is out of range" },
	{ ERR_ROI_ORIGINX_OUT_OF_RANGE, "The region origin x is out of range" },
	{ ERR_ROI_ORIGINY_OUT_OF_RANGE, "The region origin y is out of range" },
	{ ERR_ROI_INDEX_NOT_SUPPORTED, "The region index is not supported" },
	{ ERR_EXPOSURE_INDEX_NOT_SUPPORTED, "The exposure index is not supported" },
	{ ERR_EXPOSURE_OUT_OF_RANGE, "The exposure time is out of range" },
	{ ERR_OUTPUT_CHANNEL_OUT_OF_RANGE, "The output channel is out of range" },
	{ ERR_LASER_BRIGHTNESS_OUT_OF_RANGE, "The laser brightness is out of range" },
	{ ERR_SR_API_LIVE_IMAGE_FLAG_IS_NOT_EXCLUSIVE, "The live image flag cannot be combined with other flags" },
	{ ERR_NUMBER_OF_PROFILES_TO_CAPTURE_INVALID, "The number of profiles to capture is invalid" },
	{ ERR_PROFILE_PACKET_SIZE_INVALID, "The packet size is invalid" },
	{ ERR_ZMAP_VERTICAL_RESOLUTION_OUT_OF_RANGE, "The Z-map vertical resolution is out of range" },
	{ ERR_ZMAP_LATERAL_RESOLUTION_OUT_OF_RANGE, "The Z-map lateral resolution is out of range" },
	{ ERR_IPADDRESS_INVALID, "The IP address is invalid" },
	{ ERR_CALIBRATION_FILE_NOT_LOADED, "No calibration data has been loaded" },
	{ ERR_SR_API_CALIBRATION_FILE_HAS_NO_X_ENHANCEMENT, "The calibration data has no X enhancement" },
	{ ERR_SMOOTHEN_PRESET_INVALID, "The smoothing preset is invalid" },
	{ ERR_CONNECTION_TIMEOUT, "Connection timeout: no sensor answered at this address" },
	{ ERR_SENSOR_ALREADY_CONNECTED, "The sensor is already connected" },
	{ ERR_BINNING_MODE_NOT_SUPPORTED, "The binning mode is not supported" },
	{ ERR_LOG_FAILED_TO_CREATE_FILESINK, "The log file could not be created" },
};

/* message types of src/API.cs and src/enums.cs */
enum { MSG_CONNECTION = 1, MSG_INFO = 2, MSG_ERROR = 3, MSG_DATA = 4 };
enum { SUB_DISCONNECTED = 0, SUB_CONNECTED = 1, SUB_API_INITIALIZED = 1, SUB_PARAMETER_RECEIVED = 2, SUB_DATA_IO = 1 };
enum { ACQ_PROFILE = 0, ACQ_PIL = 2, ACQ_ZMAP = 4, ACQ_ZMAP_IL = 6, ACQ_LIVE = 7, ACQ_POINTCLOUD = 8 };
enum { IMG_LIVE = 0, IMG_PROFILE = 1, IMG_PIL = 3, IMG_ZMAP = 10, IMG_ZMAP_IL = 12, IMG_POINTCLOUD = 13 };
enum { TRIG_FREERUNNING = 0, TRIG_INTERNAL = 1, TRIG_EXTERNAL = 2 };
enum { META_OFF = 0, META_BASIC = 1, META_V2 = 2 };
#define LIVE_IMAGE_FLAG (1u << 12)

/* the leading fields of the managed SRSensor struct (src/ApiCallbacks.cs) */
typedef struct { int32_t mCamIndex; char mName[260]; char mIPAdr[17]; uint16_t mPortNum; } SRSensor;
typedef struct { uint32_t index; float value; } TemperatureData;
typedef struct { float x, y, z; } Point3F;

typedef int (*StatusCB)(void *, int, int, int, const char *);
typedef void (*DiscoveryCB)(int, void *, void *);
typedef int (*LiveCB)(void *, int, int, int, int, const uint8_t *);
typedef int (*PilCB)(void *, int, int, int, int, const uint16_t *, const uint16_t *, const uint16_t *, int, const void *);
typedef int (*PointCloudCB)(void *, int, uint32_t, uint32_t, const Point3F *, const uint16_t *, const uint16_t *,
			    const uint32_t *, const uint32_t *, int32_t, const void *);
typedef int (*ZilCB)(void *, int, int, int, float, float, const uint16_t *, const uint16_t *, const uint16_t *, float);
typedef void (*TempCB)(void *, uint32_t, const TemperatureData *, void *);

#define IMAGER_W 1280
#define IMAGER_H 1024
#define MAX_REGIONS 4
#define MAX_EXPOSURES 4
#define NUM_OUTPUTS 2
#define NUM_TEMPS 3
#define MIN_EXPOSURE_US 10.0
#define MAX_EXPOSURE_US 10000.0
#define TIMESTAMP_PERIOD 10 /* 0.1 us steps: one tick is 1 us */
#define MAX_SXP_REGIONS 16
#define PATH_SIZE 260
#define PREFILTER_MIN_DEFAULT 2
#define PREFILTER_MAX_DEFAULT 40

typedef struct { int32_t x, w, y, h, enabled; } Region;

/* what a parameter set holds: regions, binning, exposure, gain, prefilter, triggers, laser, acquisition, performance, Z-map */
typedef struct {
	Region region[MAX_REGIONS];
	int32_t binH, binV;
	int32_t numExposures;
	double exposure[MAX_EXPOSURES];
	int32_t mergeMode, optimalType;
	uint32_t optimalValue;
	int32_t gainOn, gain, prefilterMin, prefilterMax;
	int32_t startSource, startEnable, startEdge, dataTriggerMode, internalFrequency;
	int32_t externalSource, externalDivider, externalDelay, externalDirection;
	int32_t laserOn, laserMode, laserBrightness;
	int32_t acquisitionType;
	uint32_t acquisitionFlags;
	int32_t acquisitionMode;
	uint32_t numProfiles;
	int32_t threshold[MAX_EXPOSURES];
	int32_t metaDataLevel;
	int32_t reflectionOn, reflectionAlgorithm, reflectionPreset;
	uint32_t packetSize, packetTimeout;
	int32_t xEnhancement;
	float zmapLateral, zmapVertical, tiltPitch, tiltYaw, transportResolution;
} Settings;

/* plain linear calibration: X = xOffset + column * xScale, Z = zOffset + profile value * zScale (mm) */
typedef struct { double xScale, xOffset, zScale, zOffset; int32_t xEnhancement; } Calibration;

typedef struct {
	/* identity */
	const char *model, *partNumber, *serial, *mac;
	uint16_t revision;
	char firmware[256], ip[17], subnet[16], gateway[16];
	uint16_t port;
	int32_t safetyMode;
	Calibration own;
	const char *features[3];
	uint32_t numFeatures;
	float temperature[NUM_TEMPS];
	/* state */
	Settings set, pending;
	int hasPending;
	Calibration cal;
	int calLoaded;
	int32_t smartXpress, smartXtract, generationMode, algorithm, xactMode;
	char sxpConfig[PATH_SIZE], preset[PATH_SIZE], archive[PATH_SIZE];
	Region sxpRegion[MAX_SXP_REGIONS];
	uint32_t sxpCount;
	int32_t outputs, outputSignal[NUM_OUTPUTS], ready[NUM_OUTPUTS];
	float outputLength[NUM_OUTPUTS];
	int32_t tempLogged[NUM_TEMPS];
	/* runtime */
	SRSensor *conn;
	int detected, acquiring, stopAcq, hasAcqThread, stopTemp, hasTempThread;
	pthread_t acqThread, tempThread;
	uint32_t profileCounter, imageCounter, tempInterval;
	double lastImageBytes;
	TempCB tempCb;
	void *tempUser;
	pthread_cond_t cond; /* last: device_reset clears all before it */
} Device;

#define NUM_DEVICES 2
static Device sDevices[NUM_DEVICES] = { { .cond = PTHREAD_COND_INITIALIZER }, { .cond = PTHREAD_COND_INITIALIZER } };

static const char *sTempNames[NUM_TEMPS] = { "Mainboard", "Laser", "Imager" };
static const char *sTempDescriptions[NUM_TEMPS] = { "Main board temperature", "Laser diode temperature", "Image sensor temperature" };

static pthread_mutex_t sLock = PTHREAD_RECURSIVE_MUTEX_INITIALIZER_NP;
static __thread int tDepth;
static int sInit;
static StatusCB sStatusCb;
static DiscoveryCB sDiscoveryCb;
static void *sDiscoveryUser;
static LiveCB sLiveCb;
static PilCB sPilCb;
static PointCloudCB sPointCloudCb;
static ZilCB sZilCb;
static uint16_t sPorts[64] = { 40 };
static uint32_t sNumPorts = 1;
static FILE *sLogFile;
static int sConsoleLog;

static void lock(void) { pthread_mutex_lock(&sLock); tDepth++; }
static void unlock(void) { tDepth--; pthread_mutex_unlock(&sLock); }
static int release_all(void) { int n = tDepth; while (tDepth) unlock(); return n; }
static void reacquire(int n) { while (n--) lock(); }
#define END(r) do { int r_ = (r); unlock(); return r_; } while (0)

/* Joins a thread with the lock released; a thread never joins itself (a handler may stop it). */
static void join_thread(pthread_t t)
{
	if (pthread_equal(t, pthread_self())) {
		pthread_detach(t);
		return;
	}
	int n = release_all();
	pthread_join(t, NULL);
	reacquire(n);
}

static void device_reset(Device *d, int i)
{
	pthread_cond_t cond = d->cond;
	memset(d, 0, offsetof(Device, cond));
	d->cond = cond;
	d->model = i ? "LPS-Sim 1280 HS" : "LPS-Sim 1280";
	d->partNumber = i ? "SIM-1280-041" : "SIM-1280-040";
	d->serial = i ? "SIM41000456" : "SIM40000123";
	d->mac = i ? "02:5A:44:00:00:29" : "02:5A:44:00:00:28";
	d->revision = i ? 5 : 3;
	strcpy(d->firmware, i ? "2.5.0" : "2.4.1");
	strcpy(d->ip, "127.0.0.1");
	d->port = i ? 41 : 40;
	strcpy(d->subnet, i ? "255.255.0.0" : "255.255.255.0");
	strcpy(d->gateway, i ? "127.0.0.253" : "127.0.0.254");
	d->safetyMode = i ? 2 : 1;
	d->own = i ? (Calibration){ 0.04, -25.6, 0.008, 40.0, 0 } : (Calibration){ 0.05, -32.0, 0.01, 50.0, 1 };
	d->features[0] = "SmartXtract";
	d->features[1] = "SmartXpress";
	d->features[2] = "MultiExposure";
	d->numFeatures = i ? 1 : 3;
	d->temperature[0] = i ? 39.0f : 41.5f;
	d->temperature[1] = i ? 36.5f : 38.25f;
	d->temperature[2] = i ? 42.75f : 44.0f;
	Settings *s = &d->set;
	for (int r = 0; r < MAX_REGIONS; r++)
		s->region[r] = (Region){ 0, 64, 0, 32, r == 0 };
	s->numExposures = 1;
	for (int e = 0; e < MAX_EXPOSURES; e++) {
		s->exposure[e] = 100.0;
		s->threshold[e] = 100;
	}
	s->optimalValue = 128;
	s->gain = 1;
	s->prefilterMin = PREFILTER_MIN_DEFAULT;
	s->prefilterMax = PREFILTER_MAX_DEFAULT;
	s->startSource = -1;
	s->startEdge = 1;
	s->internalFrequency = 1000;
	s->externalDivider = 1;
	s->externalDirection = 1;
	s->laserOn = 1;
	s->laserBrightness = 100;
	s->numProfiles = 100;
	s->metaDataLevel = META_BASIC;
	s->packetSize = 8192;
	s->packetTimeout = 1000;
	s->transportResolution = 1.0f;
	d->smartXtract = 1;
	d->algorithm = 0;
	for (int t = 0; t < NUM_TEMPS; t++)
		d->tempLogged[t] = 1;
}

static const char *type_name(int aType)
{
	static const char *names[] = { "?", "Connection", "Info", "Error", "Data" };
	return (aType >= 1 && aType <= 4) ? names[aType] : names[0];
}

/* Sends one status message: logged to file and console when enabled, then handed to the callback. */
static void send_status(SRSensor *aSensor, int aType, int aSub, int aData, const char *aMsg)
{
	char who[32] = "API";
	for (int i = 0; aSensor && i < NUM_DEVICES; i++)
		if (sDevices[i].conn == aSensor)
			snprintf(who, sizeof who, "%s:%u", sDevices[i].ip, sDevices[i].port);
	if (sLogFile) {
		fprintf(sLogFile, "%s/%d %s: %s (%d)\n", type_name(aType), aSub, who, aMsg, aData);
		fflush(sLogFile);
	}
	if (sConsoleLog) {
		printf("%s/%d %s: %s (%d)\n", type_name(aType), aSub, who, aMsg, aData);
		fflush(stdout);
	}
	if (sStatusCb)
		sStatusCb(aSensor, aType, aSub, aData, aMsg);
}

/* Locks and finds the connected device of aSensor; on success the lock stays held. */
static int dev_lock(void *aSensor, Device **aOut)
{
	lock();
	if (!sInit) END(ERR_NOT_INITALIZED);
	if (!aSensor) END(ERR_SRSENSOR_NULLPOINTER);
	for (int i = 0; i < NUM_DEVICES; i++)
		if (sDevices[i].conn == aSensor) {
			*aOut = &sDevices[i];
			return 0;
		}
	END(ERR_SENSOR_NOT_CONNECTED);
}
#define DEV(s) Device *d; { int e_ = dev_lock((s), &d); if (e_) return e_; }

static void stop_acquisition(Device *d)
{
	d->acquiring = 0;
	d->stopAcq = 1;
	pthread_cond_broadcast(&d->cond);
	if (d->hasAcqThread) {
		d->hasAcqThread = 0;
		join_thread(d->acqThread);
	}
}

static void stop_temperature_logging(Device *d)
{
	d->stopTemp = 1;
	pthread_cond_broadcast(&d->cond);
	if (d->hasTempThread) {
		d->hasTempThread = 0;
		join_thread(d->tempThread);
	}
}

/* Stops the device's threads, reports the lost connection and forgets the pointer. */
static void disconnect_device(Device *d, const char *aMsg)
{
	stop_acquisition(d);
	stop_temperature_logging(d);
	if (d->conn) {
		send_status(d->conn, MSG_CONNECTION, SUB_DISCONNECTED, 0, aMsg);
		d->conn = NULL;
	}
}

/* ---------------------------------------------------------------- API */

EXPORT int SR_API_Initalize(StatusCB aCallback)
{
	lock();
	if (sInit) END(ERR_ALREADY_INITALIZED);
	for (int i = 0; i < NUM_DEVICES; i++)
		device_reset(&sDevices[i], i);
	sStatusCb = aCallback;
	sInit = 1;
	send_status(NULL, MSG_INFO, SUB_API_INITIALIZED, 0, "API initialized");
	END(0);
}

EXPORT int SR_API_Exit(void)
{
	lock();
	if (!sInit) END(ERR_NOT_INITALIZED);
	for (int i = 0; i < NUM_DEVICES; i++) {
		disconnect_device(&sDevices[i], "API exit");
		sDevices[i].detected = 0;
	}
	sStatusCb = NULL;
	sDiscoveryCb = NULL;
	sLiveCb = NULL;
	sPilCb = NULL;
	sPointCloudCb = NULL;
	sZilCb = NULL;
	sInit = 0;
	END(0);
}

EXPORT int SR_API_GetAPIVersion(const char **aOut)
{
	*aOut = "1.0.0 (stand-in, simulated sensors)";
	return 0;
}

EXPORT int SR_API_GetErrorMsg(int aCode, const char **aOut)
{
	for (size_t i = 0; i < sizeof sErrorTexts / sizeof sErrorTexts[0]; i++)
		if (sErrorTexts[i].code == aCode) {
			*aOut = sErrorTexts[i].text;
			return 0;
		}
	return ERR_INVALID_PARAMETER;
}

EXPORT int SR_API_GetProcAddress(const char *aName, void **aOut)
{
	Dl_info info;
	void *f = NULL;
	if (aName && !strncmp(aName, "SR_API_", 7) && dladdr((void *)SR_API_GetProcAddress, &info)) {
		void *h = dlopen(info.dli_fname, RTLD_LAZY | RTLD_NOLOAD);
		if (h) {
			f = dlsym(h, aName);
			dlclose(h);
		}
	}
	if (!f) return ERR_FUNCTION_NOT_AVAILABLE;
	*aOut = f;
	return 0;
}

EXPORT int SR_API_EnableFileLogging(int aEnable, const char *aFolder)
{
	lock();
	if (sLogFile) fclose(sLogFile);
	sLogFile = NULL;
	if (aEnable) {
		char path[4096];
		if (!aFolder) END(ERR_LOG_FAILED_TO_CREATE_FILESINK);
		snprintf(path, sizeof path, "%s/ZendaDex_api.log", aFolder);
		sLogFile = fopen(path, "a");
		if (!sLogFile) END(ERR_LOG_FAILED_TO_CREATE_FILESINK);
	}
	END(0);
}

EXPORT int SR_API_EnableConsoleLogging(int aEnable)
{
	sConsoleLog = aEnable;
	return 0;
}

#define REGISTER(name, type, var) \
	EXPORT int name(type aCb) { lock(); if (!sInit) END(ERR_NOT_INITALIZED); var = aCb; END(0); }
REGISTER(SR_API_RegisterLiveImageCB, LiveCB, sLiveCb)
REGISTER(SR_API_RegisterPilImageCB, PilCB, sPilCb)
REGISTER(SR_API_RegisterPointCloudCB, PointCloudCB, sPointCloudCb)
REGISTER(SR_API_RegisterZilImageCB, ZilCB, sZilCb)

/* ---------------------------------------------------------------- discovery */

static int port_listed(uint16_t aPort)
{
	for (uint32_t i = 0; i < sNumPorts; i++)
		if (sPorts[i] == aPort) return 1;
	return 0;
}

/* A sensor is detected while its port is in the list; changes are reported to the callback. */
static void update_detection(void)
{
	for (int i = 0; i < NUM_DEVICES; i++) {
		Device *d = &sDevices[i];
		int now = sInit && port_listed(d->port);
		if (now != d->detected) {
			d->detected = now;
			if (sDiscoveryCb) sDiscoveryCb(now ? 0 : 1, d, sDiscoveryUser);
		}
	}
}

EXPORT int SR_API_Discovery_SetCallback(DiscoveryCB aCb, void *aUser)
{
	lock();
	if (!sInit) END(ERR_NOT_INITALIZED);
	sDiscoveryCb = aCb;
	sDiscoveryUser = aUser;
	for (int i = 0; i < NUM_DEVICES; i++)
		sDevices[i].detected = 0;
	update_detection();
	END(0);
}

EXPORT int SR_API_Discovery_SetPorts(const uint16_t *aPorts, uint32_t aCount)
{
	lock();
	if (!sInit) END(ERR_NOT_INITALIZED);
	if (aCount > 64 || (aCount && !aPorts)) END(ERR_VALUES_OUT_OF_RANGE);
	memcpy(sPorts, aPorts, aCount * sizeof *sPorts);
	sNumPorts = aCount;
	update_detection();
	END(0);
}

typedef struct { uint32_t count; Device *items[NUM_DEVICES]; } DetectedList;

EXPORT int SR_API_Discovery_GetDetectedSensorList(DetectedList **aOut)
{
	lock();
	if (!sInit) END(ERR_NOT_INITALIZED);
	DetectedList *l = calloc(1, sizeof *l);
	for (int i = 0; i < NUM_DEVICES; i++)
		if (sDevices[i].detected) l->items[l->count++] = &sDevices[i];
	*aOut = l;
	END(0);
}

EXPORT uint32_t SR_API_DetectedSensorList_GetSize(DetectedList *aList) { return aList ? aList->count : 0; }
EXPORT Device *SR_API_DetectedSensorList_GetItem(DetectedList *aList, uint32_t aIndex)
{
	return (aList && aIndex < aList->count) ? aList->items[aIndex] : NULL;
}
EXPORT int SR_API_DetectedSensorList_Release(DetectedList *aList)
{
	free(aList);
	return 0;
}
EXPORT const char *SR_API_DetectedSensor_GetModelName(Device *d) { return d ? d->model : NULL; }
EXPORT const char *SR_API_DetectedSensor_GetSerialNumber(Device *d) { return d ? d->serial : NULL; }
EXPORT const char *SR_API_DetectedSensor_GetMACAddress(Device *d) { return d ? d->mac : NULL; }
EXPORT const char *SR_API_DetectedSensor_GetIpAddress(Device *d) { return d ? d->ip : NULL; }
EXPORT int SR_API_DetectedSensor_GetPort(Device *d) { return d ? d->port : 0; }
EXPORT const char *SR_API_DetectedSensor_GetSubnetMask(Device *d) { return d ? d->subnet : NULL; }
EXPORT const char *SR_API_DetectedSensor_GetGateway(Device *d) { return d ? d->gateway : NULL; }

/* ---------------------------------------------------------------- connection, information */

EXPORT int SR_API_ConnectSensor(SRSensor *aSensor, int aTimeoutInSeconds)
{
	(void)aTimeoutInSeconds;
	lock();
	if (!sInit) END(ERR_NOT_INITALIZED);
	if (!aSensor) END(ERR_SRSENSOR_NULLPOINTER);
	for (int i = 0; i < NUM_DEVICES; i++) {
		Device *d = &sDevices[i];
		if (strncmp(d->ip, aSensor->mIPAdr, sizeof d->ip) || d->port != aSensor->mPortNum) continue;
		if (d->conn) END(ERR_SENSOR_ALREADY_CONNECTED);
		d->conn = aSensor;
		send_status(aSensor, MSG_CONNECTION, SUB_CONNECTED, 0, "Sensor connected");
		END(0);
	}
	END(ERR_CONNECTION_TIMEOUT);
}

EXPORT int SR_API_DisconnectSensor(SRSensor *s)
{
	DEV(s);
	disconnect_device(d, "Sensor disconnected");
	END(0);
}

static void copy_text(char *aDst, const char *aSrc, size_t aSize)
{
	snprintf(aDst, aSize, "%s", aSrc);
}

EXPORT int SR_API_GetSensorModelName(void *s, char *aModel, char *aPart)
{
	DEV(s);
	copy_text(aModel, d->model, 32);
	copy_text(aPart, d->partNumber, 16);
	END(0);
}
EXPORT int SR_API_GetSensorPartNumber(void *s, char *o) { DEV(s); copy_text(o, d->partNumber, 16); END(0); }
EXPORT int SR_API_GetSensorPartNumberRevision(void *s, uint16_t *o) { DEV(s); *o = d->revision; END(0); }
EXPORT int SR_API_GetSensorSerialNumber(void *s, char *o) { DEV(s); copy_text(o, d->serial, 24); END(0); }
EXPORT int SR_API_GetSensorFirmwareVersion(void *s, char *o) { DEV(s); copy_text(o, d->firmware, 4096); END(0); }
EXPORT int SR_API_GetSensorMacAddress(void *s, char *o) { DEV(s); copy_text(o, d->mac, 24); END(0); }
EXPORT int SR_API_GetSensorOrigin(void *s, int *x, int *y) { DEV(s); *x = 0; *y = 0; END(0); }
EXPORT int SR_API_GetSensorGranularity(void *s, int *x, int *y) { DEV(s); *x = 16; *y = 2; END(0); }
EXPORT int SR_API_GetSensorMaxDimensions(void *s, int *w, int *h) { DEV(s); *w = IMAGER_W; *h = IMAGER_H; END(0); }
EXPORT int SR_API_GetExposureDurationRange(void *s, double *mn, double *mx)
{
	DEV(s);
	*mn = MIN_EXPOSURE_US;
	*mx = MAX_EXPOSURE_US;
	END(0);
}
EXPORT int SR_API_GetMetaDataTimeStampPeriod(void *s, uint64_t *o) { DEV(s); *o = TIMESTAMP_PERIOD; END(0); }

EXPORT int SR_API_GetSensorNumberOfLicenseFeatures(void *s, uint32_t *aCount, uint32_t *aSize)
{
	DEV(s);
	size_t size = 0;
	for (uint32_t i = 0; i < d->numFeatures; i++)
		if (strlen(d->features[i]) + 1 > size) size = strlen(d->features[i]) + 1;
	*aCount = d->numFeatures;
	*aSize = (uint32_t)size;
	END(0);
}

EXPORT int SR_API_GetSensorLicenseFeatures(void *s, char **aFeatures, uint32_t aCount, uint32_t aSize)
{
	DEV(s);
	if (!aFeatures || aCount < d->numFeatures || !aSize) END(ERR_SR_API_BUFFER_OVERFLOW);
	for (uint32_t i = 0; i < d->numFeatures; i++)
		copy_text(aFeatures[i], d->features[i], aSize);
	END(0);
}

/* ---------------------------------------------------------------- regions and binning */

static int check_region(int x, int w, int y, int h)
{
	if (x < 0 || x >= IMAGER_W) return ERR_ROI_ORIGINX_OUT_OF_RANGE;
	if (w <= 0 || x + w > IMAGER_W) return ERR_ROI_WIDTH_OUT_OF_RANGE;
	if (y < 0 || y >= IMAGER_H) return ERR_ROI_ORIGINY_OUT_OF_RANGE;
	if (h <= 0 || y + h > IMAGER_H) return ERR_ROI_HEIGHT_OUT_OF_RANGE;
	return 0;
}

EXPORT int SR_API_SetRegion(void *s, uint32_t i, int x, int w, int y, int h)
{
	DEV(s);
	if (i >= MAX_REGIONS) END(ERR_ROI_INDEX_NOT_SUPPORTED);
	int e = check_region(x, w, y, h);
	if (e) END(e);
	Region *r = &d->set.region[i];
	r->x = x; r->w = w; r->y = y; r->h = h;
	END(0);
}

EXPORT int SR_API_GetRegion(void *s, uint32_t i, int *x, int *w, int *y, int *h)
{
	DEV(s);
	if (i >= MAX_REGIONS) END(ERR_ROI_INDEX_NOT_SUPPORTED);
	Region *r = &d->set.region[i];
	*x = r->x; *w = r->w; *y = r->y; *h = r->h;
	END(0);
}

EXPORT int SR_API_SetROI(void *s, int x, int w, int y, int h) { return SR_API_SetRegion(s, 0, x, w, y, h); }
EXPORT int SR_API_GetROI(void *s, int *x, int *w, int *y, int *h) { return SR_API_GetRegion(s, 0, x, w, y, h); }
EXPORT int SR_API_GetMaxNumberOfRegions(void *s, uint32_t *o) { DEV(s); *o = MAX_REGIONS; END(0); }

EXPORT int SR_API_EnableRegion(void *s, uint32_t i, int aEnable)
{
	DEV(s);
	if (i >= MAX_REGIONS) END(ERR_ROI_INDEX_NOT_SUPPORTED);
	d->set.region[i].enabled = aEnable != 0;
	END(0);
}

EXPORT int SR_API_IsRegionEnabled(void *s, uint32_t i, int *o)
{
	DEV(s);
	if (i >= MAX_REGIONS) END(ERR_ROI_INDEX_NOT_SUPPORTED);
	*o = d->set.region[i].enabled;
	END(0);
}

static int set_binning(void *s, int aMode, int aVertical)
{
	DEV(s);
	if (aMode != 0 && aMode != 1) END(ERR_BINNING_MODE_NOT_SUPPORTED);
	*(aVertical ? &d->set.binV : &d->set.binH) = aMode;
	END(0);
}
EXPORT int SR_API_SetHorizontalBinning(void *s, int m) { return set_binning(s, m, 0); }
EXPORT int SR_API_SetVerticalBinning(void *s, int m) { return set_binning(s, m, 1); }
EXPORT int SR_API_GetHorizontalBinning(void *s, int *o) { DEV(s); *o = d->set.binH; END(0); }
EXPORT int SR_API_GetVerticalBinning(void *s, int *o) { DEV(s); *o = d->set.binV; END(0); }

/* ---------------------------------------------------------------- plain settings that read back */

#define SETTER(name, type, field) EXPORT int name(void *s, type v) { DEV(s); d->field = v; END(0); }
#define GETTER(name, type, field) EXPORT int name(void *s, type *o) { DEV(s); *o = d->field; END(0); }
#define SETTER_BOOL(name, field) EXPORT int name(void *s, int v) { DEV(s); d->field = v != 0; END(0); }

SETTER_BOOL(SR_API_SetSmartXpress, smartXpress)
GETTER(SR_API_GetSmartXpress, int, smartXpress)
SETTER_BOOL(SR_API_EnableSmartXtract, smartXtract)
GETTER(SR_API_IsEnabledSmartXtract, int, smartXtract)
SETTER(SR_API_SetSmartXtract3DDataGenerationMode, int, generationMode)
GETTER(SR_API_GetSmartXtract3DDataGenerationMode, int, generationMode)
SETTER(SR_API_SetSmartXtractAlgorithm, int, algorithm)
GETTER(SR_API_GetSmartXtractAlgorithm, int, algorithm)
SETTER(SR_API_SetSmartXactMode, int, xactMode)
GETTER(SR_API_GetSmartXactMode, int, xactMode)
GETTER(SR_API_GetNumberOfExposureTimes, int, set.numExposures)
SETTER(SR_API_SetMultiExposureMode, int, set.mergeMode)
GETTER(SR_API_GetMultiExposureMode, int, set.mergeMode)
SETTER(SR_API_SetDataTriggerMode, int, set.dataTriggerMode)
GETTER(SR_API_GetDataTriggerMode, int, set.dataTriggerMode)
SETTER(SR_API_SetDataTriggerInternalFrequency, int, set.internalFrequency)
GETTER(SR_API_GetDataTriggerInternalFrequency, int, set.internalFrequency)
SETTER(SR_API_SetDataTriggerExternalTriggerSource, int, set.externalSource)
GETTER(SR_API_GetDataTriggerExternalTriggerSource, int, set.externalSource)
GETTER(SR_API_GetLaserSafetyMode, int, safetyMode)
SETTER_BOOL(SR_API_SetLaserPower, set.laserOn)
GETTER(SR_API_GetLaserPower, int, set.laserOn)
SETTER(SR_API_SetLaserMode, int, set.laserMode)
GETTER(SR_API_GetLaserMode, int, set.laserMode)
GETTER(SR_API_GetLaserBrightness, int, set.laserBrightness)
SETTER(SR_API_SetImageAcquisitionType, int, set.acquisitionType)
GETTER(SR_API_GetImageAcquisitionType, int, set.acquisitionType)
GETTER(SR_API_GetAcquisitionImageTypeFlags, uint32_t, set.acquisitionFlags)
SETTER(SR_API_SetAcquisitionMode, int, set.acquisitionMode)
GETTER(SR_API_GetAcquisitionMode, int, set.acquisitionMode)
GETTER(SR_API_GetNumberOfProfilesToCapture, uint32_t, set.numProfiles)
SETTER(SR_API_SetMetaDataLevel, int, set.metaDataLevel)
GETTER(SR_API_GetMetaDataLevel, int, set.metaDataLevel)
GETTER(SR_API_GetPacketSize, uint32_t, set.packetSize)
SETTER(SR_API_SetPacketTimeOut, uint32_t, set.packetTimeout)
GETTER(SR_API_GetPacketTimeOut, uint32_t, set.packetTimeout)
GETTER(SR_API_GetCalibrationDataXEnhancement, int, set.xEnhancement)
SETTER(SR_API_SetTiltCorrectionPitch, float, set.tiltPitch)
GETTER(SR_API_GetTiltCorrectionPitch, float, set.tiltPitch)
SETTER(SR_API_SetTiltCorrectionYaw, float, set.tiltYaw)
GETTER(SR_API_GetTiltCorrectionYaw, float, set.tiltYaw)
SETTER(SR_API_SetTransportResolution, float, set.transportResolution)
GETTER(SR_API_GetTransportResolution, float, set.transportResolution)

EXPORT int SR_API_SetMetaDataExportEnabled(void *s, int v) { DEV(s); d->set.metaDataLevel = v ? META_BASIC : META_OFF; END(0); }

EXPORT int SR_API_SetLaserBrightness(void *s, int v)
{
	DEV(s);
	if (v < 0 || v > 100) END(ERR_LASER_BRIGHTNESS_OUT_OF_RANGE);
	d->set.laserBrightness = v;
	END(0);
}

EXPORT int SR_API_SetAcquisitionImageTypeFlags(void *s, uint32_t v)
{
	DEV(s);
	if ((v & LIVE_IMAGE_FLAG) && v != LIVE_IMAGE_FLAG) END(ERR_SR_API_LIVE_IMAGE_FLAG_IS_NOT_EXCLUSIVE);
	d->set.acquisitionFlags = v;
	END(0);
}

EXPORT int SR_API_SetNumberOfProfilesToCapture(void *s, uint32_t v)
{
	DEV(s);
	if (!v) END(ERR_NUMBER_OF_PROFILES_TO_CAPTURE_INVALID);
	d->set.numProfiles = v;
	END(0);
}

EXPORT int SR_API_SetPacketSize(void *s, uint32_t v)
{
	DEV(s);
	if (!v) END(ERR_PROFILE_PACKET_SIZE_INVALID);
	d->set.packetSize = v;
	END(0);
}

EXPORT int SR_API_SetStartTrigger(void *s, int aSource, int aEnable, int aEdge)
{
	DEV(s);
	d->set.startSource = aSource;
	d->set.startEnable = aEnable != 0;
	d->set.startEdge = aEdge;
	END(0);
}

EXPORT int SR_API_GetStartTrigger(void *s, int *aSource, int *aEnable, int *aEdge)
{
	DEV(s);
	*aSource = d->set.startSource;
	*aEnable = d->set.startEnable;
	*aEdge = d->set.startEdge;
	END(0);
}

EXPORT int SR_API_SetDataTriggerExternalTriggerParameters(void *s, int aDivider, int aDelay, int aDirection)
{
	DEV(s);
	d->set.externalDivider = aDivider;
	d->set.externalDelay = aDelay;
	d->set.externalDirection = aDirection;
	END(0);
}

EXPORT int SR_API_GetDataTriggerExternalTriggerParameters(void *s, int *aDivider, int *aDelay, int *aDirection)
{
	DEV(s);
	*aDivider = d->set.externalDivider;
	*aDelay = d->set.externalDelay;
	*aDirection = d->set.externalDirection;
	END(0);
}

/* the simulated sensors have no signal on their trigger inputs */
EXPORT int SR_API_GetExternalTriggerRate(void *s, int *o) { DEV(s); *o = 0; END(0); }

EXPORT int SR_API_SetReflectionFilter(void *s, int aEnable, int aAlgorithm, int aPreset)
{
	DEV(s);
	d->set.reflectionOn = aEnable != 0;
	d->set.reflectionAlgorithm = aAlgorithm;
	d->set.reflectionPreset = aPreset;
	END(0);
}

EXPORT int SR_API_GetReflectionFilter(void *s, int *aEnable, int *aAlgorithm, int *aPreset)
{
	DEV(s);
	*aEnable = d->set.reflectionOn;
	*aAlgorithm = d->set.reflectionAlgorithm;
	*aPreset = d->set.reflectionPreset;
	END(0);
}

/* ---------------------------------------------------------------- exposure, gain, prefilter */

EXPORT int SR_API_SetNumberOfExposureTimes(void *s, int v)
{
	DEV(s);
	if (v < 1 || v > MAX_EXPOSURES) END(ERR_VALUES_OUT_OF_RANGE);
	d->set.numExposures = v;
	END(0);
}

EXPORT int SR_API_SetExposureDuration(void *s, int i, double us)
{
	DEV(s);
	if (i < 0 || i >= d->set.numExposures) END(ERR_EXPOSURE_INDEX_NOT_SUPPORTED);
	if (us < MIN_EXPOSURE_US || us > MAX_EXPOSURE_US) END(ERR_EXPOSURE_OUT_OF_RANGE);
	d->set.exposure[i] = us;
	END(0);
}

EXPORT int SR_API_GetExposureDuration(void *s, int i, double *o)
{
	DEV(s);
	if (i < 0 || i >= d->set.numExposures) END(ERR_EXPOSURE_INDEX_NOT_SUPPORTED);
	*o = d->set.exposure[i];
	END(0);
}

EXPORT int SR_API_SetExposureTime(void *s, int i, int us) { return SR_API_SetExposureDuration(s, i, us); }

EXPORT int SR_API_GetExposureTime(void *s, int i, int *o)
{
	double us = 0;
	int e = SR_API_GetExposureDuration(s, i, &us);
	if (!e) *o = (int)lround(us);
	return e;
}

EXPORT int SR_API_SetMultiExposureMergeModeOptimalValue(void *s, int aType, uint32_t aValue)
{
	DEV(s);
	d->set.optimalType = aType;
	d->set.optimalValue = aValue;
	END(0);
}

EXPORT int SR_API_GetMultiExposureMergeModeOptimalValue(void *s, int *aType, uint32_t *aValue)
{
	DEV(s);
	*aType = d->set.optimalType;
	*aValue = d->set.optimalValue;
	END(0);
}

EXPORT int SR_API_SetGain(void *s, int aEnable, int aGain)
{
	DEV(s);
	d->set.gainOn = aEnable != 0;
	d->set.gain = aGain;
	END(0);
}

EXPORT int SR_API_GetGain(void *s, int *aEnable, int *aGain)
{
	DEV(s);
	*aEnable = d->set.gainOn;
	*aGain = d->set.gain;
	END(0);
}

EXPORT int SR_API_SetPrefilterDefault(void *s)
{
	DEV(s);
	d->set.prefilterMin = PREFILTER_MIN_DEFAULT;
	d->set.prefilterMax = PREFILTER_MAX_DEFAULT;
	END(0);
}

EXPORT int SR_API_SetPrefilterLaserLineThickness(void *s, uint16_t aMin, uint16_t aMax)
{
	DEV(s);
	d->set.prefilterMin = aMin;
	d->set.prefilterMax = aMax;
	END(0);
}

EXPORT int SR_API_GetPrefilterLaserLineThickness(void *s, uint16_t *aMin, uint16_t *aMax)
{
	DEV(s);
	*aMin = (uint16_t)d->set.prefilterMin;
	*aMax = (uint16_t)d->set.prefilterMax;
	END(0);
}

EXPORT int SR_API_Set3DLaserLineBrightnessThreshold(void *s, int i, int v)
{
	DEV(s);
	if (i < 0 || i >= d->set.numExposures) END(ERR_EXPOSURE_INDEX_NOT_SUPPORTED);
	d->set.threshold[i] = v;
	END(0);
}

EXPORT int SR_API_Get3DLaserLineBrightnessThreshold(void *s, int i, int *o)
{
	DEV(s);
	if (i < 0 || i >= d->set.numExposures) END(ERR_EXPOSURE_INDEX_NOT_SUPPORTED);
	*o = d->set.threshold[i];
	END(0);
}

/* ---------------------------------------------------------------- SmartXpress, SmartXtract */

EXPORT int SR_API_SetSmartXpressConfiguration(void *s, const char *aPath)
{
	DEV(s);
	FILE *f = aPath ? fopen(aPath, "r") : NULL;
	if (!f) END(ERR_FILE_READ_FAILED);
	char line[512];
	d->sxpCount = 0;
	/* one region a line: origin x, width, origin y, height (commas or blanks between) */
	while (fgets(line, sizeof line, f) && d->sxpCount < MAX_SXP_REGIONS) {
		Region r = { 0, 0, 0, 0, 1 };
		if (sscanf(line, "%d%*[ ,\t]%d%*[ ,\t]%d%*[ ,\t]%d", &r.x, &r.w, &r.y, &r.h) == 4)
			d->sxpRegion[d->sxpCount++] = r;
	}
	fclose(f);
	copy_text(d->sxpConfig, aPath, sizeof d->sxpConfig);
	END(0);
}

EXPORT int SR_API_GetSmartXpressConfiguration(void *s, char *aOut, uint32_t aSize)
{
	DEV(s);
	if (!aOut || !aSize) END(ERR_ARG_NULLPOINTER);
	copy_text(aOut, d->sxpConfig, aSize);
	END(0);
}

EXPORT int SR_API_GetSmartXpressNumberOfRegions(void *s, uint32_t *o) { DEV(s); *o = d->sxpCount; END(0); }

EXPORT int SR_API_GetSmartXpressRegion(void *s, uint32_t i, int *x, int *w, int *y, int *h)
{
	DEV(s);
	if (i >= d->sxpCount) END(ERR_ROI_INDEX_NOT_SUPPORTED);
	Region *r = &d->sxpRegion[i];
	*x = r->x; *w = r->w; *y = r->y; *h = r->h;
	END(0);
}

EXPORT int SR_API_SetSmartXtractPreset(void *s, const char *aPath)
{
	DEV(s);
	FILE *f = aPath ? fopen(aPath, "r") : NULL;
	if (!f) END(ERR_FILE_READ_FAILED);
	fclose(f);
	copy_text(d->preset, aPath, sizeof d->preset);
	END(0);
}

/* With no buffer or one too small: the needed size and ERR_SR_API_BUFFER_OVERFLOW; none set: size 0. */
EXPORT int SR_API_GetSmartXtractPreset(void *s, char *aOut, uint32_t *aSize)
{
	DEV(s);
	uint32_t need = d->preset[0] ? (uint32_t)strlen(d->preset) + 1 : 0;
	if (!need) {
		*aSize = 0;
		END(0);
	}
	if (!aOut || *aSize < need) {
		*aSize = need;
		END(ERR_SR_API_BUFFER_OVERFLOW);
	}
	memcpy(aOut, d->preset, need);
	END(0);
}

EXPORT int SR_API_ArchiveSmartXtractData(void *s, const char *aName)
{
	DEV(s);
	if (!aName) END(ERR_ARG_NULLPOINTER);
	snprintf(d->archive, sizeof d->archive, "%s.xdat", aName);
	END(0);
}

EXPORT int SR_API_DisableArchiveSmartXtractData(void *s) { DEV(s); d->archive[0] = 0; END(0); }

/* ---------------------------------------------------------------- calibration and Z-map */

static int read_name_values(FILE *f, int (*aApply)(void *, const char *, const char *), void *aTarget)
{
	char line[512];
	int count = 0;
	while (fgets(line, sizeof line, f)) {
		line[strcspn(line, "\r\n")] = 0;
		if (!line[0]) continue;
		char *eq = strchr(line, '=');
		if (!eq) return ERR_INVALID_FILETYPE;
		*eq = 0;
		if (aApply(aTarget, line, eq + 1)) return ERR_INVALID_FILETYPE;
		count++;
	}
	return count ? 0 : ERR_INVALID_FILETYPE;
}

static int apply_calibration(void *aTarget, const char *aName, const char *aValue)
{
	Calibration *c = aTarget;
	char *end;
	double v = strtod(aValue, &end);
	if (end == aValue) return 1;
	if (!strcmp(aName, "XScale")) c->xScale = v;
	else if (!strcmp(aName, "XOffset")) c->xOffset = v;
	else if (!strcmp(aName, "ZScale")) c->zScale = v;
	else if (!strcmp(aName, "ZOffset")) c->zOffset = v;
	else if (!strcmp(aName, "XEnhancement")) c->xEnhancement = v != 0;
	else return 1;
	return 0;
}

static void use_calibration(Device *d, const Calibration *c)
{
	d->cal = *c;
	d->calLoaded = 1;
	d->set.zmapLateral = (float)c->xScale;
	d->set.zmapVertical = (float)c->zScale;
	if (!c->xEnhancement) d->set.xEnhancement = 0;
}

/* plain text, one name=value a line: XScale, XOffset, ZScale, ZOffset (mm), XEnhancement (0 or 1) */
EXPORT int SR_API_LoadCalibrationDataFromFile(void *s, const char *aPath)
{
	DEV(s);
	FILE *f = aPath ? fopen(aPath, "r") : NULL;
	if (!f) END(ERR_FILE_READ_FAILED);
	Calibration c = { 0 };
	int e = read_name_values(f, apply_calibration, &c);
	fclose(f);
	if (!e && (c.xScale <= 0 || c.zScale <= 0)) e = ERR_INVALID_FILETYPE;
	if (e) END(e);
	use_calibration(d, &c);
	END(0);
}

EXPORT int SR_API_LoadCalibrationDataFromSensor(void *s) { DEV(s); use_calibration(d, &d->own); END(0); }
EXPORT int SR_API_IsCalibrationDataAvailableOnSensor(void *s, int *o) { DEV(s); *o = d->own.xScale > 0; END(0); }
EXPORT int SR_API_IsCalibrationDataXEnhancementAvailable(void *s, int *o) { DEV(s); *o = d->calLoaded && d->cal.xEnhancement; END(0); }

EXPORT int SR_API_SetCalibrationDataXEnhancement(void *s, int v)
{
	DEV(s);
	if (v && !(d->calLoaded && d->cal.xEnhancement)) END(ERR_SR_API_CALIBRATION_FILE_HAS_NO_X_ENHANCEMENT);
	d->set.xEnhancement = v != 0;
	END(0);
}

EXPORT int SR_API_GetDefaultZmapResolution(void *s, float *aLateral, float *aVertical)
{
	DEV(s);
	if (!d->calLoaded) END(ERR_CALIBRATION_FILE_NOT_LOADED);
	*aLateral = (float)d->cal.xScale;
	*aVertical = (float)d->cal.zScale;
	END(0);
}

static int check_resolution(float aLateral, float aVertical)
{
	if (!(aLateral > 0)) return ERR_ZMAP_LATERAL_RESOLUTION_OUT_OF_RANGE;
	if (!(aVertical > 0)) return ERR_ZMAP_VERTICAL_RESOLUTION_OUT_OF_RANGE;
	return 0;
}

EXPORT int SR_API_SetZmapResolution(void *s, float aLateral, float aVertical)
{
	DEV(s);
	int e = check_resolution(aLateral, aVertical);
	if (e) END(e);
	d->set.zmapLateral = aLateral;
	d->set.zmapVertical = aVertical;
	END(0);
}

EXPORT int SR_API_GetZmapResolution(void *s, float *aLateral, float *aVertical)
{
	DEV(s);
	*aLateral = d->set.zmapLateral;
	*aVertical = d->set.zmapVertical;
	END(0);
}

/* profile values are line rows on the imager in 1/16 pixel; 0 means no data */
#define MEASURE_MIN 1
#define MEASURE_MAX (16 * IMAGER_H - 1)
EXPORT int SR_API_GetMeasurementRange(void *s, int *aMin, int *aMax)
{
	DEV(s);
	*aMin = MEASURE_MIN;
	*aMax = MEASURE_MAX;
	END(0);
}

/* Z-map width: the calibrated X extent of aWidth columns over the lateral resolution, rounded up */
static uint32_t zmap_width(const Calibration *c, int aWidth, float aLateral)
{
	return (uint32_t)ceil(aWidth * c->xScale / aLateral - 1e-6);
}

EXPORT int SR_API_GetZmapDimensions(void *s, int aOriginX, int aWidth, float aLateral, float aVertical,
				    uint32_t *aZmapWidth, float *aRange, float *aStart, float *aEnd)
{
	(void)aOriginX;
	DEV(s);
	if (!d->calLoaded) END(ERR_CALIBRATION_FILE_NOT_LOADED);
	int e = check_resolution(aLateral, aVertical);
	if (e) END(e);
	*aZmapWidth = zmap_width(&d->cal, aWidth, aLateral);
	*aStart = (float)(d->cal.zOffset + MEASURE_MIN * d->cal.zScale);
	*aEnd = (float)(d->cal.zOffset + MEASURE_MAX * d->cal.zScale);
	*aRange = *aEnd - *aStart;
	END(0);
}

/*
 * Z-map column j takes the source column nearest to its calibrated X, that is column
 * round(j * lateral / xScale) from the origin; its value is round(Z / vertical) with
 * Z = zOffset + value * zScale, clamped to 0..65535. Source values of 0 (no data) and columns past
 * the source stay 0; intensity and thickness follow their column where given.
 */
static void make_zmap(const Calibration *c, uint32_t aWidth, uint32_t aHeight, float aLateral, float aVertical,
		      const uint16_t *aProfile, const uint16_t *aIntensity, const uint16_t *aThickness,
		      uint32_t aZmapWidth, uint16_t *aZmap, uint16_t *aZIntensity, uint16_t *aZThickness)
{
	for (uint32_t r = 0; r < aHeight; r++)
		for (uint32_t j = 0; j < aZmapWidth; j++) {
			size_t o = (size_t)r * aZmapWidth + j;
			long k = lround(j * (double)aLateral / c->xScale);
			uint16_t v = k < (long)aWidth ? aProfile[(size_t)r * aWidth + k] : 0;
			double z = v ? round((c->zOffset + v * c->zScale) / aVertical) : 0;
			aZmap[o] = (uint16_t)(z < 0 ? 0 : z > 65535 ? 65535 : z);
			if (aZIntensity) aZIntensity[o] = (v && aIntensity) ? aIntensity[(size_t)r * aWidth + k] : 0;
			if (aZThickness) aZThickness[o] = (v && aThickness) ? aThickness[(size_t)r * aWidth + k] : 0;
		}
}

EXPORT int SR_API_CreateZMap(void *s, uint32_t aOriginX, uint32_t aWidth, uint32_t aHeight, float aLateral, float aVertical,
			     const uint16_t *aProfile, const uint16_t *aIntensity, const uint16_t *aThickness,
			     uint32_t *aZmapWidth, uint16_t *aZmap, uint16_t *aZIntensity, uint16_t *aZThickness)
{
	(void)aOriginX;
	DEV(s);
	if (!d->calLoaded) END(ERR_CALIBRATION_FILE_NOT_LOADED);
	int e = check_resolution(aLateral, aVertical);
	if (e) END(e);
	if (!aProfile || !aZmapWidth || !aZmap) END(ERR_ARG_NULLPOINTER);
	make_zmap(&d->cal, aWidth, aHeight, aLateral, aVertical, aProfile, aIntensity, aThickness, *aZmapWidth, aZmap,
		  aZIntensity, aZThickness);
	END(0);
}

EXPORT int SR_API_ApplyTransportResolution(void *s, Point3F *aPoints, int aWidth, int aHeight)
{
	DEV(s);
	if (!aPoints) END(ERR_ARG_NULLPOINTER);
	for (int r = 0; r < aHeight; r++)
		for (int c = 0; c < aWidth; c++)
			aPoints[(size_t)r * aWidth + c].y = r * d->set.transportResolution;
	END(0);
}

EXPORT int SR_API_ApplyTransportResolutionOffset(float aOffsetX, Point3F *aPoints, int aCount)
{
	if (!aPoints && aCount) return ERR_ARG_NULLPOINTER;
	for (int i = 0; i < aCount; i++)
		aPoints[i].x += aOffsetX;
	return 0;
}

/* ---------------------------------------------------------------- simulated scene and acquisition */

/*
 * Simulated scene: a flat plane with a raised block across the middle half of the imager columns
 * (320 to 959). The laser line lies at imager row line16 / 16 with
 * line16 = 16 * 560 + profile % 16 on the plane, 128 rows higher on the block. A profile value is line16 where the line lies inside region 0's rows, the laser is on and
 * the intensity reaches the 3D threshold of exposure 0; otherwise 0 (no data).
 * Intensity = min(1023, brightness * exposure0 / 10); thickness = 2 + exposure0 / 50.
 */
static int line16(int aColumn, uint32_t aProfile)
{
	int row = 16 * 560 + (int)(aProfile % 16);
	if (aColumn >= IMAGER_W / 4 && aColumn < 3 * IMAGER_W / 4) row -= 16 * 128;
	return row;
}

static int intensity_of(const Settings *s)
{
	int i = (int)(s->laserBrightness * s->exposure[0] / 10);
	return i > 1023 ? 1023 : i;
}

static void make_profiles(const Device *d, uint32_t aFirst, uint16_t *aProfile, uint16_t *aIntensity, uint16_t *aThickness)
{
	const Settings *s = &d->set;
	const Region *g = &s->region[0];
	int inten = intensity_of(s), thick = 2 + (int)(s->exposure[0] / 50);
	for (uint32_t r = 0; r < s->numProfiles; r++)
		for (int c = 0; c < g->w; c++) {
			int l = line16(g->x + c, aFirst + r);
			int seen = s->laserOn && inten >= s->threshold[0] && l / 16 >= g->y && l / 16 < g->y + g->h;
			size_t o = (size_t)r * g->w + c;
			aProfile[o] = seen ? (uint16_t)l : 0;
			if (aIntensity) aIntensity[o] = seen ? (uint16_t)inten : 0;
			if (aThickness) aThickness[o] = seen ? (uint16_t)thick : 0;
		}
}

static int maximum_scan_rate(const Settings *s)
{
	double period = 50.0 + 2.0 * s->region[0].h; /* overhead and readout in us */
	for (int i = 0; i < s->numExposures; i++)
		period += s->exposure[i];
	return (int)(1e6 / period);
}

/* profile rate of the data trigger: free running at the maximum, internal frequency, or the external rate */
static int scan_rate(const Settings *s, int *aOverflow)
{
	int max = maximum_scan_rate(s);
	int want = s->dataTriggerMode == TRIG_INTERNAL ? s->internalFrequency : s->dataTriggerMode == TRIG_EXTERNAL ? 0 : max;
	*aOverflow = want > max ? want - max : 0;
	return want > max ? max : want;
}

static void put32(uint8_t *p, int aOffset, uint32_t v) { memcpy(p + aOffset, &v, 4); }
static void put64(uint8_t *p, int aOffset, uint64_t v) { memcpy(p + aOffset, &v, 8); }

/* one record per profile, laid out as src/MetaDataCollection.cs reads it */
static uint8_t *make_metadata(const Device *d, uint32_t aFirst, int aRate, int aOverflow, int *aSize)
{
	const Settings *s = &d->set;
	*aSize = s->metaDataLevel == META_V2 ? 0x44 : s->metaDataLevel == META_BASIC ? 0x3C : 0;
	if (!*aSize) return NULL;
	uint8_t *m = calloc(s->numProfiles, *aSize);
	double ticks = aRate > 0 ? 1e7 / ((double)aRate * TIMESTAMP_PERIOD) : 0;
	for (uint32_t r = 0; r < s->numProfiles; r++) {
		uint8_t *p = m + (size_t)r * *aSize;
		put32(p, 0x00, d->imageCounter);
		put32(p, 0x04, aFirst + r + 1);
		put32(p, 0x08, aFirst + r);
		put64(p, 0x10, (uint64_t)llround((aFirst + r) * ticks));
		put64(p, 0x18, (uint64_t)llround(aFirst * ticks));
		put32(p, 0x30, (uint32_t)aOverflow);
		put32(p, 0x34, (uint32_t)d->outputs);
		if (*aSize >= 0x44) put32(p, 0x40, (uint32_t)lround(s->exposure[0]));
	}
	return m;
}

static void archive(const Device *d, const void *aData, size_t aBytes)
{
	FILE *f = d->archive[0] ? fopen(d->archive, "ab") : NULL;
	if (f) {
		fwrite(aData, 1, aBytes, f);
		fclose(f);
	}
}

/* Makes one image of the current acquisition type and hands it to its callback with the lock released. */
static void deliver_image(Device *d)
{
	const Settings *s = &d->set;
	const Region *g = &s->region[0];
	SRSensor *sensor = d->conn;
	uint32_t n = s->numProfiles, w = (uint32_t)g->w, first = d->profileCounter;
	size_t count = (size_t)w * n;
	int overflow, rate = scan_rate(s, &overflow), type = s->acquisitionType;
	int il = type == ACQ_PIL || type == ACQ_ZMAP_IL || type == ACQ_POINTCLOUD;
	uint16_t *prof = calloc(count, 2), *inten = il ? calloc(count, 2) : NULL, *thick = il ? calloc(count, 2) : NULL;
	uint8_t *live = NULL, *meta = NULL;
	int metaSize = 0;
	d->imageCounter++;
	if (type == ACQ_LIVE) {
		n = (uint32_t)g->h;
		live = malloc((size_t)w * n);
		int bright = intensity_of(s) / 4;
		for (uint32_t y = 0; y < n; y++)
			for (uint32_t x = 0; x < w; x++)
				live[y * w + x] = (s->laserOn && line16(g->x + (int)x, first) / 16 == g->y + (int)y) ? (uint8_t)bright : 8;
		d->lastImageBytes = (double)w * n;
		d->profileCounter++;
	} else {
		make_profiles(d, first, prof, inten, thick);
		meta = make_metadata(d, first, rate, overflow, &metaSize);
		d->lastImageBytes = (double)count * 2 * (il ? 3 : 1);
		d->profileCounter += n;
	}
	int ox = g->x;
	LiveCB liveCb = sLiveCb;
	PilCB pilCb = sPilCb;
	ZilCB zilCb = sZilCb;
	PointCloudCB pcCb = sPointCloudCb;
	Calibration cal = d->cal;
	float lateral = s->zmapLateral, vertical = s->zmapVertical, transport = s->transportResolution;
	int depth = release_all();
	if (type == ACQ_LIVE && liveCb) {
		liveCb(sensor, IMG_LIVE, ox, (int)n, (int)w, live);
	} else if ((type == ACQ_PROFILE || type == ACQ_PIL) && pilCb) {
		pilCb(sensor, type == ACQ_PIL ? IMG_PIL : IMG_PROFILE, ox, (int)n, (int)w, prof, inten, thick, metaSize, meta);
	} else if (type == ACQ_ZMAP || type == ACQ_ZMAP_IL) {
		uint32_t zw = zmap_width(&cal, (int)w, lateral);
		size_t zc = (size_t)zw * n;
		uint16_t *z = calloc(zc * 3, 2);
		uint16_t *zi = il ? z + zc : NULL, *zl = il ? z + 2 * zc : NULL;
		make_zmap(&cal, w, n, lateral, vertical, prof, inten, thick, zw, z, zi, zl);
		archive(d, z, zc * 2 * (il ? 3 : 1));
		if (zilCb) zilCb(sensor, il ? IMG_ZMAP_IL : IMG_ZMAP, (int)n, (int)zw, vertical, lateral, z, zi, zl, first * transport);
		free(z);
	} else if (type == ACQ_POINTCLOUD) {
		Point3F *pts = malloc(count * sizeof *pts + 1);
		uint16_t *pi = malloc(count * 2 + 1), *pl = malloc(count * 2 + 1);
		uint32_t *rows = malloc(count * 4 + 1), *cols = malloc(count * 4 + 1), np = 0;
		for (uint32_t r = 0; r < n; r++)
			for (uint32_t c = 0; c < w; c++) {
				size_t o = (size_t)r * w + c;
				if (!prof[o]) continue;
				pts[np] = (Point3F){ (float)(cal.xOffset + (ox + (int)c) * cal.xScale), r * transport,
						     (float)(cal.zOffset + prof[o] * cal.zScale) };
				pi[np] = inten[o];
				pl[np] = thick[o];
				rows[np] = r;
				cols[np++] = c;
			}
		archive(d, pts, np * sizeof *pts);
		if (pcCb) pcCb(sensor, IMG_POINTCLOUD, np, n, pts, pi, pl, rows, cols, metaSize, meta);
		free(pts); free(pi); free(pl); free(rows); free(cols);
	}
	reacquire(depth);
	free(prof); free(inten); free(thick); free(live); free(meta);
}

/* a live image is one frame; every other image holds the profiles to capture */
static uint32_t profiles_per_image(const Settings *s) { return s->acquisitionType == ACQ_LIVE ? 1 : s->numProfiles; }

/* the wall-clock time aSeconds from now, for pthread_cond_timedwait */
static struct timespec deadline_after(double aSeconds)
{
	struct timespec t;
	clock_gettime(CLOCK_REALTIME, &t);
	double ns = t.tv_nsec + aSeconds * 1e9;
	t.tv_sec += (time_t)(ns / 1e9);
	t.tv_nsec = (long)fmod(ns, 1e9);
	return t;
}

static void *acquisition_thread(void *aArg)
{
	Device *d = aArg;
	lock();
	while (!d->stopAcq) {
		deliver_image(d);
		int overflow, rate = scan_rate(&d->set, &overflow);
		struct timespec t = deadline_after(rate > 0 ? (double)profiles_per_image(&d->set) / rate : 0.1);
		while (!d->stopAcq && pthread_cond_timedwait(&d->cond, &sLock, &t) != ETIMEDOUT)
			;
	}
	unlock();
	return NULL;
}

EXPORT int SR_API_StartAcquisition(void *s)
{
	DEV(s);
	int type = d->set.acquisitionType, overflow;
	if ((type == ACQ_ZMAP || type == ACQ_ZMAP_IL || type == ACQ_POINTCLOUD) && !d->calLoaded)
		END(ERR_CALIBRATION_FILE_NOT_LOADED);
	stop_acquisition(d);
	d->stopAcq = 0;
	d->acquiring = 1;
	if (scan_rate(&d->set, &overflow) <= 0) END(0); /* waits for trigger signals that never come */
	if (d->set.acquisitionMode == 0) {
		deliver_image(d);
		d->acquiring = 0;
		END(0);
	}
	if (pthread_create(&d->acqThread, NULL, acquisition_thread, d)) END(ERR_INVALID_PARAMETER);
	d->hasAcqThread = 1;
	END(0);
}

EXPORT int SR_API_StopAcquisition(void *s) { DEV(s); stop_acquisition(d); END(0); }

/* ---------------------------------------------------------------- performance */

EXPORT int SR_API_GetScanRate(void *s, int *aRate, int *aOverflow)
{
	DEV(s);
	*aRate = d->acquiring ? scan_rate(&d->set, aOverflow) : 0;
	if (!d->acquiring) *aOverflow = 0;
	END(0);
}

EXPORT int SR_API_GetMaximumScanRate(void *s, int *o) { DEV(s); *o = maximum_scan_rate(&d->set); END(0); }

/* the last image's bytes per second at the current profile rate, in MBytes/sec (10^6 bytes) */
EXPORT int SR_API_GetTransmissionRate(void *s, int *o)
{
	DEV(s);
	int overflow, rate = scan_rate(&d->set, &overflow);
	*o = (int)(d->lastImageBytes * rate / profiles_per_image(&d->set) / 1e6);
	END(0);
}

/* ---------------------------------------------------------------- temperature */

EXPORT int SR_API_GetSensorTemperature(void *s, float *o) { DEV(s); *o = d->temperature[0]; END(0); }
EXPORT int SR_API_GetNumberOfTemperatureSensors(void *s, uint32_t *o) { DEV(s); *o = NUM_TEMPS; END(0); }

EXPORT int SR_API_GetTemperatureSensorName(void *s, uint32_t i, const char **o)
{
	DEV(s);
	if (i >= NUM_TEMPS) END(ERR_VALUES_OUT_OF_RANGE);
	*o = sTempNames[i];
	END(0);
}

EXPORT int SR_API_GetTemperatureSensorDescription(void *s, uint32_t i, const char **o)
{
	DEV(s);
	if (i >= NUM_TEMPS) END(ERR_VALUES_OUT_OF_RANGE);
	*o = sTempDescriptions[i];
	END(0);
}

EXPORT int SR_API_GetTemperatureSensorValue(void *s, uint32_t i, float *o)
{
	DEV(s);
	if (i >= NUM_TEMPS) END(ERR_VALUES_OUT_OF_RANGE);
	*o = d->temperature[i];
	END(0);
}

EXPORT int SR_API_SetTemperatureSensorDataLogging(void *s, uint32_t i, int v)
{
	DEV(s);
	if (i >= NUM_TEMPS) END(ERR_VALUES_OUT_OF_RANGE);
	d->tempLogged[i] = v != 0;
	END(0);
}

static void *temperature_thread(void *aArg)
{
	Device *d = aArg;
	lock();
	while (!d->stopTemp) {
		struct timespec t = deadline_after(d->tempInterval / 1000.0);
		while (!d->stopTemp && pthread_cond_timedwait(&d->cond, &sLock, &t) != ETIMEDOUT)
			;
		if (d->stopTemp) break;
		TemperatureData data[NUM_TEMPS];
		uint32_t n = 0;
		for (uint32_t i = 0; i < NUM_TEMPS; i++)
			if (d->tempLogged[i]) data[n++] = (TemperatureData){ i, d->temperature[i] };
		TempCB cb = d->tempCb;
		void *sensor = d->conn, *user = d->tempUser;
		int depth = release_all();
		cb(sensor, n, data, user);
		reacquire(depth);
	}
	unlock();
	return NULL;
}

EXPORT int SR_API_StartTemperatureDataLogging(void *s, uint32_t aIntervalMs, TempCB aCb, void *aUser)
{
	DEV(s);
	if (!aIntervalMs) END(ERR_VALUES_OUT_OF_RANGE);
	if (!aCb) END(ERR_ARG_NULLPOINTER);
	stop_temperature_logging(d);
	d->stopTemp = 0;
	d->tempInterval = aIntervalMs;
	d->tempCb = aCb;
	d->tempUser = aUser;
	if (pthread_create(&d->tempThread, NULL, temperature_thread, d)) END(ERR_INVALID_PARAMETER);
	d->hasTempThread = 1;
	END(0);
}

EXPORT int SR_API_StopTemperatureDataLogging(void *s) { DEV(s); stop_temperature_logging(d); END(0); }

/* ---------------------------------------------------------------- network, firmware, digital I/O */

static int is_ipv4(const char *aText)
{
	struct in_addr a;
	return aText && strlen(aText) < 16 && inet_pton(AF_INET, aText, &a) == 1;
}

EXPORT int SR_API_SetSensorSubnetMask(void *s, const char *v)
{
	DEV(s);
	if (!is_ipv4(v)) END(ERR_IPADDRESS_INVALID);
	copy_text(d->subnet, v, sizeof d->subnet);
	END(0);
}

EXPORT int SR_API_SetSensorNetworkGateway(void *s, const char *v)
{
	DEV(s);
	if (!is_ipv4(v)) END(ERR_IPADDRESS_INVALID);
	copy_text(d->gateway, v, sizeof d->gateway);
	END(0);
}

EXPORT int SR_API_GetSensorSubnetMask(void *s, char *o) { DEV(s); copy_text(o, d->subnet, 16); END(0); }
EXPORT int SR_API_GetSensorNetworkGateway(void *s, char *o) { DEV(s); copy_text(o, d->gateway, 16); END(0); }

/* The sensor restarts at its new address: the connection ends, and discovery sees it there. */
EXPORT int SR_API_ChangeSensorIpAddress(void *s, const char *aIp, uint16_t aPort)
{
	DEV(s);
	if (!is_ipv4(aIp)) END(ERR_IPADDRESS_INVALID);
	copy_text(d->ip, aIp, sizeof d->ip);
	d->port = aPort;
	disconnect_device(d, "Sensor restarting at its new address");
	update_detection();
	END(0);
}

/* The first line of the file is the version to install; the sensor then restarts. */
EXPORT int SR_API_UpdateSensorFirmware(void *s, const char *aPath)
{
	DEV(s);
	FILE *f = aPath ? fopen(aPath, "r") : NULL;
	if (!f) END(ERR_FILE_READ_FAILED);
	char line[256] = "";
	if (!fgets(line, sizeof line, f)) line[0] = 0;
	fclose(f);
	line[strcspn(line, "\r\n")] = 0;
	if (!line[0]) END(ERR_INVALID_FILETYPE);
	SRSensor *sensor = d->conn;
	stop_acquisition(d);
	stop_temperature_logging(d);
	copy_text(d->firmware, line, sizeof d->firmware);
	send_status(sensor, MSG_CONNECTION, SUB_DISCONNECTED, 0, "Sensor restarting after firmware update");
	send_status(sensor, MSG_CONNECTION, SUB_CONNECTED, 0, "Sensor connected");
	END(0);
}

EXPORT int SR_API_SetDigitalOutput(void *s, int aChannel, int aEnable)
{
	DEV(s);
	if (aChannel < 0 || aChannel >= NUM_OUTPUTS) END(ERR_OUTPUT_CHANNEL_OUT_OF_RANGE);
	if (aEnable) d->outputs |= 1 << aChannel;
	else d->outputs &= ~(1 << aChannel);
	int inputs = 0; /* nothing drives the simulated inputs */
	send_status(d->conn, MSG_DATA, SUB_DATA_IO, (inputs << 8) | d->outputs, "Digital I/O changed");
	END(0);
}

EXPORT int SR_API_SetOutputSignal(void *s, int aChannel, int aSignal, float aLength)
{
	DEV(s);
	if (aChannel < 0 || aChannel >= NUM_OUTPUTS) END(ERR_OUTPUT_CHANNEL_OUT_OF_RANGE);
	d->outputSignal[aChannel] = aSignal;
	d->outputLength[aChannel] = aLength;
	END(0);
}

EXPORT int SR_API_GetOutputSignal(void *s, int aChannel, int *aSignal, float *aLength)
{
	DEV(s);
	if (aChannel < 0 || aChannel >= NUM_OUTPUTS) END(ERR_OUTPUT_CHANNEL_OUT_OF_RANGE);
	*aSignal = d->outputSignal[aChannel];
	*aLength = d->outputLength[aChannel];
	END(0);
}

EXPORT int SR_API_SetReadyForAcquisitionStatus(void *s, int aChannel, int v)
{
	DEV(s);
	if (aChannel < 0 || aChannel >= NUM_OUTPUTS) END(ERR_OUTPUT_CHANNEL_OUT_OF_RANGE);
	d->ready[aChannel] = v != 0;
	END(0);
}

EXPORT int SR_API_GetReadyForAcquisitionStatus(void *s, int aChannel, int *o)
{
	DEV(s);
	if (aChannel < 0 || aChannel >= NUM_OUTPUTS) END(ERR_OUTPUT_CHANNEL_OUT_OF_RANGE);
	*o = d->ready[aChannel];
	END(0);
}

/* ---------------------------------------------------------------- parameter sets */

/* the settings a parameter set file holds, one name=value a line */
#define P(name, type, field) { name, type, offsetof(Settings, field) }
#define PREGION(i) P("Region" #i ".OriginX", 'i', region[i].x), P("Region" #i ".Width", 'i', region[i].w), \
	P("Region" #i ".OriginY", 'i', region[i].y), P("Region" #i ".Height", 'i', region[i].h), \
	P("Region" #i ".Enabled", 'i', region[i].enabled)
#define PEXPOSURE(i) P("ExposureDuration" #i, 'd', exposure[i]), P("LaserLineThreshold" #i, 'i', threshold[i])
static const struct { const char *name; char type; size_t offset; } sParameters[] = {
	PREGION(0), PREGION(1), PREGION(2), PREGION(3),
	P("HorizontalBinning", 'i', binH), P("VerticalBinning", 'i', binV), P("NumberOfExposureTimes", 'i', numExposures),
	PEXPOSURE(0), PEXPOSURE(1), PEXPOSURE(2), PEXPOSURE(3),
	P("MultiExposureMode", 'i', mergeMode), P("MultiExposureOptimalValueType", 'i', optimalType),
	P("MultiExposureOptimalValue", 'u', optimalValue), P("GainEnabled", 'i', gainOn), P("Gain", 'i', gain),
	P("PrefilterMin", 'i', prefilterMin), P("PrefilterMax", 'i', prefilterMax),
	P("StartTriggerSource", 'i', startSource), P("StartTriggerEnabled", 'i', startEnable),
	P("StartTriggerEdge", 'i', startEdge), P("DataTriggerMode", 'i', dataTriggerMode),
	P("InternalFrequency", 'i', internalFrequency), P("ExternalTriggerSource", 'i', externalSource),
	P("ExternalTriggerDivider", 'i', externalDivider), P("ExternalTriggerDelay", 'i', externalDelay),
	P("ExternalTriggerDirection", 'i', externalDirection), P("LaserPower", 'i', laserOn),
	P("LaserMode", 'i', laserMode), P("LaserBrightness", 'i', laserBrightness),
	P("ImageAcquisitionType", 'i', acquisitionType), P("AcquisitionImageTypeFlags", 'u', acquisitionFlags),
	P("AcquisitionMode", 'i', acquisitionMode), P("NumberOfProfilesToCapture", 'u', numProfiles),
	P("MetaDataLevel", 'i', metaDataLevel), P("ReflectionFilterEnabled", 'i', reflectionOn),
	P("ReflectionFilterAlgorithm", 'i', reflectionAlgorithm), P("ReflectionFilterPreset", 'i', reflectionPreset),
	P("PacketSize", 'u', packetSize), P("PacketTimeout", 'u', packetTimeout),
	P("CalibrationXEnhancement", 'i', xEnhancement), P("ZmapLateralResolution", 'f', zmapLateral),
	P("ZmapVerticalResolution", 'f', zmapVertical), P("TiltCorrectionPitch", 'f', tiltPitch),
	P("TiltCorrectionYaw", 'f', tiltYaw), P("TransportResolution", 'f', transportResolution),
};
#define NUM_PARAMETERS (sizeof sParameters / sizeof sParameters[0])

EXPORT int SR_API_SaveParameterSet(void *s, const char *aPath)
{
	DEV(s);
	FILE *f = aPath ? fopen(aPath, "w") : NULL;
	if (!f) END(ERR_FILE_WRITE_FAILED);
	for (size_t i = 0; i < NUM_PARAMETERS; i++) {
		const char *p = (const char *)&d->set + sParameters[i].offset;
		switch (sParameters[i].type) {
		case 'i': fprintf(f, "%s=%d\n", sParameters[i].name, *(const int32_t *)p); break;
		case 'u': fprintf(f, "%s=%u\n", sParameters[i].name, *(const uint32_t *)p); break;
		case 'd': fprintf(f, "%s=%.17g\n", sParameters[i].name, *(const double *)p); break;
		default: fprintf(f, "%s=%.9g\n", sParameters[i].name, *(const float *)p); break;
		}
	}
	END(fclose(f) ? ERR_FILE_WRITE_FAILED : 0);
}

static int apply_parameter(void *aTarget, const char *aName, const char *aValue)
{
	for (size_t i = 0; i < NUM_PARAMETERS; i++) {
		if (strcmp(aName, sParameters[i].name)) continue;
		char *p = (char *)aTarget + sParameters[i].offset, *end;
		double v = strtod(aValue, &end);
		if (end == aValue) return 1;
		switch (sParameters[i].type) {
		case 'i': *(int32_t *)p = (int32_t)v; break;
		case 'u': *(uint32_t *)p = (uint32_t)v; break;
		case 'd': *(double *)p = v; break;
		default: *(float *)p = (float)v; break;
		}
		return 0;
	}
	return 1;
}

EXPORT int SR_API_LoadParameterSetFromFile(void *s, const char *aPath)
{
	DEV(s);
	FILE *f = aPath ? fopen(aPath, "r") : NULL;
	if (!f) END(ERR_FILE_READ_FAILED);
	Settings loaded = d->set;
	int e = read_name_values(f, apply_parameter, &loaded);
	fclose(f);
	if (e) END(e);
	d->pending = loaded;
	d->hasPending = 1;
	END(0);
}

EXPORT int SR_API_SendParameterSetToSensor(void *s)
{
	DEV(s);
	if (!d->hasPending) END(ERR_PARAMAETER_SET_NOT_INITIALIZED);
	d->set = d->pending;
	send_status(d->conn, MSG_INFO, SUB_PARAMETER_RECEIVED, 0, "Parameter set received");
	END(0);
}

/* ---------------------------------------------------------------- filters */

static int cmp_u16(const void *a, const void *b) { return (int)*(const uint16_t *)a - (int)*(const uint16_t *)b; }

/*
 * Window of kx x ky pixels around each pixel: columns x - (kx - 1) / 2 .. x + kx / 2 (likewise for
 * rows), cut at the image's edges. Mean (aMedian 0): the sum over the count rounded half up.
 * Median (aMedian 1): the lower middle value of the sorted window. With aExcludeZeros, zero pixels
 * are left out, and a window with no other pixel gives 0.
 */
static int window_filter(uint32_t kx, uint32_t ky, int aExcludeZeros, uint32_t w, uint32_t h, const uint16_t *aSrc,
			 uint16_t *aDst, int aMedian)
{
	if (!aSrc || !aDst) return ERR_ARG_NULLPOINTER;
	if (!kx || !ky || !w || !h) return ERR_VALUES_OUT_OF_RANGE;
	uint16_t *win = malloc((size_t)kx * ky * sizeof *win), *out = malloc((size_t)w * h * sizeof *out);
	for (long y = 0; y < (long)h; y++)
		for (long x = 0; x < (long)w; x++) {
			size_t n = 0;
			uint64_t sum = 0;
			for (long v = y - (long)(ky - 1) / 2; v <= y + (long)ky / 2; v++)
				for (long u = x - (long)(kx - 1) / 2; u <= x + (long)kx / 2; u++) {
					if (u < 0 || v < 0 || u >= (long)w || v >= (long)h) continue;
					uint16_t p = aSrc[v * w + u];
					if (aExcludeZeros && !p) continue;
					win[n++] = p;
					sum += p;
				}
			uint16_t r = 0;
			if (n && aMedian) {
				qsort(win, n, sizeof *win, cmp_u16);
				r = win[(n - 1) / 2];
			} else if (n) {
				r = (uint16_t)((sum + n / 2) / n);
			}
			out[y * w + x] = r;
		}
	memcpy(aDst, out, (size_t)w * h * sizeof *out);
	free(win);
	free(out);
	return 0;
}

EXPORT int SR_API_MeanFilter(uint32_t kx, uint32_t ky, uint32_t aExcludeZeros, uint32_t w, uint32_t h, const uint16_t *aSrc, uint16_t *aDst)
{
	return window_filter(kx, ky, aExcludeZeros != 0, w, h, aSrc, aDst, 0);
}

EXPORT int SR_API_MedianFilter(uint32_t kx, uint32_t ky, uint32_t aExcludeZeros, uint32_t w, uint32_t h, const uint16_t *aSrc, uint16_t *aDst)
{
	return window_filter(kx, ky, aExcludeZeros != 0, w, h, aSrc, aDst, 1);
}

/*
 * Same window as above. A non-zero pixel becomes 0 when the number of the other non-zero window
 * pixels whose height differs from it by more than aOutlierHeight exceeds aRatio times the number
 * of the other non-zero window pixels; all other pixels are copied. No rounding takes place.
 */
EXPORT int SR_API_OutlierFilter_2DHeight(uint32_t kx, uint32_t ky, uint32_t aOutlierHeight, double aRatio, uint32_t w, uint32_t h,
					 const uint16_t *aSrc, uint16_t *aDst)
{
	if (!aSrc || !aDst) return ERR_ARG_NULLPOINTER;
	if (!kx || !ky || !w || !h) return ERR_VALUES_OUT_OF_RANGE;
	uint16_t *out = malloc((size_t)w * h * sizeof *out);
	for (long y = 0; y < (long)h; y++)
		for (long x = 0; x < (long)w; x++) {
			uint16_t p = aSrc[y * w + x];
			long others = 0, far = 0;
			for (long v = y - (long)(ky - 1) / 2; p && v <= y + (long)ky / 2; v++)
				for (long u = x - (long)(kx - 1) / 2; u <= x + (long)kx / 2; u++) {
					if (u < 0 || v < 0 || u >= (long)w || v >= (long)h || (u == x && v == y)) continue;
					uint16_t q = aSrc[v * w + u];
					if (!q) continue;
					others++;
					if (labs((long)p - (long)q) > (long)aOutlierHeight) far++;
				}
			out[y * w + x] = (others && far > aRatio * others) ? 0 : p;
		}
	memcpy(aDst, out, (size_t)w * h * sizeof *out);
	free(out);
	return 0;
}

/*
 * In place: each non-zero pixel becomes the mean of the non-zero pixels in the square window of
 * 3, 5, 7, 9 or 11 pixels (presets Minimal to Maximum) centred on it, rounded half up; zero pixels
 * (no data) stay 0.
 */
EXPORT int SR_API_SmoothImage(uint16_t *aImage, uint32_t w, uint32_t h, int aPreset)
{
	if (aPreset < 0 || aPreset > 4) return ERR_SMOOTHEN_PRESET_INVALID;
	if (!aImage) return ERR_ARG_NULLPOINTER;
	uint32_t k = 2 * (uint32_t)aPreset + 3;
	uint16_t *mean = malloc((size_t)w * h * sizeof *mean + 1);
	int e = window_filter(k, k, 1, w, h, aImage, mean, 0);
	for (size_t i = 0; !e && i < (size_t)w * h; i++)
		if (aImage[i]) aImage[i] = mean[i];
	free(mean);
	return e;
}
