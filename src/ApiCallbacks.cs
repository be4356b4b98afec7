/*
 * Defines the managed shapes used to exchange data with a native sensor library: a Cdecl callback
 * through which native code delivers point-cloud, intensity and line-thickness images, and a
 * struct mirroring a native sensor record. Marshalling attributes fix each field's size and each
 * array's length so both sides agree on layout.
 */
namespace ZendaDex.Api
{
	using System;
	using System.Runtime.InteropServices;

	#region Internal API

	/// <summary>
	/// SizeParamIndex = 2 points at aNumPoints, so all three arrays are marshalled with aNumPoints
	/// elements; with 1000 points and 10 profiles, each array holds 1000 entries.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
	internal delegate int PointCloudImageDelegate(
		IntPtr aSensor
		, ImageDataType aImageDataType
		, UInt32 aNumPoints
		, UInt32 aNumProfiles
		, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)] Point3F[] aPointCloudImageData
		, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)] UInt16[] aIntensityImageData
		, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)] UInt16[] aLaserLineThicknessImageData
		, IntPtr aProfileIdx
		, IntPtr aColumnIdx
		, Int32 aSizeOfExtendedData
		, IntPtr aExtendedDataBuffer);

	/// <summary>
	/// Fields are laid out in declaration order, the default for C# structs, so reordering or
	/// inserting a field shifts every later native offset.
	/// </summary>
	internal struct SRSensor
	{
		[MarshalAs(UnmanagedType.I4)]
		public Int32 mCamIndex;

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
		public string mName;

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = ConstantValues.IPAdrSize)]
		public string mIPAdr;
		[MarshalAs(UnmanagedType.U2)]
		public UInt16 mPortNum;
		[MarshalAs(UnmanagedType.I4)]
		public Int32 mCommand;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 9)]
		public byte[] mHeader;
		/// <summary>
		/// IntPtr fields are pointer-sized, so the struct's total size differs between 32-bit and
		/// 64-bit processes.
		/// </summary>
		public IntPtr mPCamData;
		[MarshalAs(UnmanagedType.I4)]
		public Int32 mCamDataSize;
		[MarshalAs(UnmanagedType.I4)]
		public Int32 mDataAvailable;
		[MarshalAs(UnmanagedType.I4)]
		public Int32 mConnectionState;
		[MarshalAs(UnmanagedType.I4)]
		public Int32 mTcp_Handle;
		[MarshalAs(UnmanagedType.I4)]
		public Int32 mActive;
		[MarshalAs(UnmanagedType.I4)]
		public Int32 mActive_Time;
		[MarshalAs(UnmanagedType.I4)]
		public Int32 mArchiv_Active;
		public IntPtr mArchiv_Handle;
		[MarshalAs(UnmanagedType.I4)]
		public Int32 mAcknowledge;
		public IntPtr mLUT;
		public IntPtr mUserCBF;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
		public Int32[] mDigIO_Out;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
		public Int32[] mDigIO_In;
		[MarshalAs(UnmanagedType.I4)]
		public Int32 mLaser_Status;
		[MarshalAs(UnmanagedType.I4)]
		public Int32 mLaserLight;
		[MarshalAs(UnmanagedType.I4)]
		public Int32 mFps;        //! current frames per second
		[MarshalAs(UnmanagedType.I4)]
		public Int32 mTps;
		[MarshalAs(UnmanagedType.R4)]
		public float mTemp;
		[MarshalAs(UnmanagedType.I4)]
		public Int32 mRunning;
	}

	#endregion
}
