using System;
using System.Runtime.InteropServices;

namespace ZendaDex.Api
{
	#region enums
	/// <summary>
	/// Values repeat across groups, so a value means something only together with the message kind
	/// it arrived with. Switching on the numbers or comparing members of different groups treats
	/// unrelated entries as equal.
	/// </summary>
	public enum SubMessageType
	{
		/// <summary>
		/// Equal to Info_ApiInitialized, Info_StatusReply, Connection_SensorConnected and Data_Io.
		/// </summary>
		Info_Status = 1,
		/// <summary>
		/// Shares 4 with Error_Api.
		/// </summary>
		Info_Api = 4,

		Info_ApiInitialized = 1,

		Info_StatusReply = 1,
		Info_ParameterReceived = 2,
		Info_ParameterFlashRewritten = 3,
		Info_ReflectionFilterSucccess = 5,
		Info_CalibrationFileHeaderReceived = 11,
		Info_CalibrationFileDataReceived = 12,

		/// <summary>
		/// Error_SoftwareApplicationError shares 2 with Info_ParameterReceived, and
		/// Error_HardwareApplicationError shares 3 with Info_ParameterFlashRewritten and
		/// Data_SensorTemperature.
		/// </summary>
		Error_SoftwareApplicationError = 2,
		Error_HardwareApplicationError = 3,
		Error_Api = 4,

		Error_CalibrationFileNoDataInFlash = 9,
		Error_CalibrationFileSendDataOverflow = 10,
		Error_CalibrationFileHeaderCorrupt = 13,
		Error_CalibrationFileDataCorrupt = 14,
		Error_CalibrationFileDataInvalid = 15,

		Connection_SensorDisconnected = 0,
		Connection_SensorConnected = 1,
		Data_Io = 1,
		Data_SensorTemperature = 3,
		/// <summary>
		/// Data_SystemParameter shares 10 with Error_CalibrationFileSendDataOverflow, and
		/// Data_MachineParameter shares 11 with Info_CalibrationFileHeaderReceived.
		/// </summary>
		Data_SystemParameter = 10,
		Data_MachineParameter = 11,
	};
	

	/// <summary>
	/// Sequential layout keeps the uint index before the float value, 4 bytes each, so the struct
	/// can be copied directly from a native buffer.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct TemperatureData
	{
		/// <summary>
		/// Sensor Index.
		/// </summary>
		public uint TemperatureSensorIndex;
		/// <summary>
		/// Temperature Value in °C.
		/// </summary>
		public float TemperatureValue;
	}
	/// <summary>
	/// The settings to be used by smartXtract during the point cloud calculation
	/// </summary>
	public enum SmartXactModeType
	{
		/// <summary>
		/// The Default performs a full smartXtract featureset
		/// </summary>
		Default   = 0,
		
		/// <summary>
		/// The metrology mode is specialized to be used for metrology high accuracy applications.
		/// This setting allows to retrieve highly accurate data. Data computed with this setting enabled are suitable for 3D rendering and metrology uses.
		/// When using this setting, time critical application should be able to compute within the time allowed.
		/// </summary>
		Metrology = 1
	};

	/// <summary>
	/// zendaDex predefined smoothing presets.
	/// </summary>
	public enum SmoothingPresets
	{
		/// <summary>
		/// Shortest execution time. 
		/// </summary>
		Minimal = 0,

		/// <summary>
		/// Short execution time. 
		/// </summary>
		Light = 1,

		/// <summary>
		/// Medium execution time. 
		/// </summary>
		Medium = 2,

		/// <summary>
		/// Long execution time. 
		/// </summary>
		Strong = 3,

		/// <summary>
		/// Longest execution time. 
		/// </summary>
		Maximum = 4

	};

	/// <summary>
	/// smartXtract filtering preset modes.
	/// </summary>
	public enum SmartXtractAlgorithmType
	{
		/// <summary>
		/// Used when the software version or machine state is unknown.
		/// </summary>
		Unknown = -1, // SmartXtract = Unknown (-1)

		/// <summary>
		/// SinglProfileAccuracy uses a window technique.
		/// This algorithm is better for low speed surface or metrology applications and high resolution, as it is more precise and two or three times slower.
		/// </summary>
		SingleProfileAccuracy = 0, // SmartXtract = Single profile accuracy (0)

		/// <summary>
		/// MultiProfileAccuracy uses a combination technique.
		/// If low profiling speed, this algorithm is better for metrology surface applications as it is more accurate.
		/// </summary>
		MultiProfileAccuracy = 1, // SmartXtract = Multi profile accuracy (1)
	};

	/// <summary>
	/// The type of laser sync trigger source to be used
	/// </summary>
	public enum StartTriggerSource: int
	{
		/// <summary>
		/// No laser sync trigger
		/// </summary>
		None = -1,

		/// <summary>
		/// Input0 laser sync trigger
		/// </summary>
		Input0 = 0,

		/// <summary>
		/// Input1 laser sync trigger
		/// </summary>
		Input1 = 1,

		/// <summary>
		/// Input2 laser sync trigger
		/// </summary>
		Input2 = 2,

		/// <summary>
		/// Input3 laser sync trigger
		/// </summary>
		Input3 = 3
	};

	

	/// <summary>
	/// Indicates whether filter changes should be applied to rising or falling edges of the external trigger signal.
	/// </summary>
	public enum TriggerEdgeMode : int
	{
		/// <summary>
		/// Filter changes are applied to the falling edge of the external trigger signal.
		/// </summary>
		FallingEdge = 0,

		/// <summary>
		/// Filter changes are applied to the rising edge of the external trigger signal.
		/// </summary>
		RisingEdge = 1,

		/// <summary>
		/// Filter changes are applied to rising and falling edges of the external trigger signal.
		/// </summary>
		Both = 2,
	};
	#endregion	
}
