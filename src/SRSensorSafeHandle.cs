using System;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using Microsoft.Win32.SafeHandles;

namespace ZendaDex.Api {
#region SRSensorSafeHandle

// Creates a safe handle for the pointer to the native memory handling the sensor.
public class SRSensorSafeHandle : SafeHandle {
	internal SRSensorSafeHandle() : base(sInvalidHandleValue, true) {
		Initialize();
	}

	public override bool IsInvalid {
		get {
			return (sInvalidHandleValue == this.handle);
		}
	}

	#region private interface

	// Constants representing the co-ordinates of data fields in the native memory structure.
	private static int sCamIndexOffset = (int)Marshal.OffsetOf(typeof(SRSensor), "mCamIndex");
	private static int sIpAdrOffset = (int)Marshal.OffsetOf(typeof(SRSensor), "mIPAdr");
	private static int sPortOffset = (int)Marshal.OffsetOf(typeof(SRSensor), "mPortNum");

	/// <summary>
	/// Matches the null pointer that AllocHGlobal never returns on success, so IsInvalid is true
	/// only before SetHandle runs.
	/// </summary>
	internal static IntPtr sInvalidHandleValue = IntPtr.Zero;

	// Allocates the native memory that will be passed to unmanaged code via IntPtr.
	private void Initialize() {
		// To avoid non-CLS exception, call Marshal.AllocHGlobal. Marshal.AllocHGlobal is not
		// supported on all platforms. However, we run only on Windows platforms.
		SetHandle(Marshal.AllocHGlobal(Marshal.SizeOf(typeof(SRSensor))));
	}

	// Clean up the handle if the SafeHandle has not been invalidated and these resources
	// have not already been cleaned up.
	[ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, Cer.MayFail)]
	protected override bool ReleaseHandle() {
		var result = false;
		// mIsCleanedUp keeps a second release from freeing the same block twice; after it is set,
		// every accessor throws ObjectDisposedException.
		if (!this.IsInvalid && !mIsCleanedUp) {
			// There is no need to delete this object, due to SafeHandle taking care of it,
			// as long as it has been marked for deletion.
			mSensorRef.Target = null;

			// FreeHGlobal pairs with the AllocHGlobal in Initialize; the handle value itself is
			// left unchanged.
			Marshal.FreeHGlobal(this.handle);
			result = true;
			mIsCleanedUp = true;
		}

		return result;
	}

	// Throws an ObjectDisposedException if the SafeHandle has been invalidated.
	private void CheckState() {
		if (mIsCleanedUp) {
			throw new ObjectDisposedException(this.GetType().FullName);
		}
	}

	// Stores the IP address in the native memory. It converts the address to a
	// null terminated ANSI encoding.
	private unsafe void SetIpAddress(string aIpAddress) {
		CheckState();
		// The field takes at most 16 characters plus the null terminator; a length of 17 or more
		// would write past the field.
		if (ConstantValues.IPAdrSize <= aIpAddress.Length) {
			throw new ArgumentException("aIpAddress");
		}

		var ptr = (byte*)handle.ToPointer() + sIpAdrOffset;
		fixed (char* pData = aIpAddress) {
			// copy chars where they exist
			for (var idx = 0; aIpAddress.Length > idx; ++idx) {
				// Each UTF-16 char is cut to its low byte, which keeps ASCII addresses intact but
				// mangles any character above 0xFF.
				ptr[idx] = (byte)(pData[idx]);
			}

			// clear chars where they don't
			for (var idx = aIpAddress.Length; ConstantValues.IPAdrSize > idx; ++idx) {
				// Zero-fills from the end of the address through index 16, so the 17-byte field
				// always ends in a null byte and bytes from a longer earlier address never remain
				// after a shorter one.
				ptr[idx] = 0;
			}
		}
	}

	// Fetches the IP address from the native memory. It assumes that a null terminated
	// ANSI encoding has been used to store the string in the native memory.
	private string GetIpAddress() {
		CheckState();

		return Marshal.PtrToStringAnsi(handle + sIpAdrOffset);
	}

	// Fetches the port number from the native memory.
	private int GetPort() {
		CheckState();
		return (UInt16)Marshal.ReadInt16(handle, sPortOffset);
	}

	// Stores the port number to the native memory.
	private void SetPort(int aPort) {
		CheckState();
		// Only the low 16 bits are stored, as the native field is an unsigned 16-bit number.
		Marshal.WriteInt16(handle, sPortOffset, (short)aPort);
	}

	// Fetches the camera index from the native memory.
	private int GetCamIndex() {
		CheckState();
		return GetCameraIndex(handle);
	}

	// Reads the camera index based on the given native memory address.
	internal static int GetCameraIndex(IntPtr aSRSensorPtr) {
		// This static reader does not check mIsCleanedUp, so a pointer to freed memory passes this
		// check.
		if (IntPtr.Zero == aSRSensorPtr) {
			throw new ArgumentNullException();
		}

		return Marshal.ReadInt32(aSRSensorPtr, sCamIndexOffset);
	}

	// Sets the camera index in the native memory.
	private void SetCamIndex(int aCamIndex) {
		CheckState();
		Marshal.WriteInt32(handle, sCamIndexOffset, aCamIndex);
	}


	// Access methods used to access the contents of the native memory,
	// that handles the sensor information.
	internal string IpAddress {
		get {
			return GetIpAddress();
		}
		set {
			SetIpAddress(value);
		}
	}

	internal int Port {
		get {
			return GetPort();
		}
		set {
			SetPort(value);
		}
	}

	internal int CamIndex {
		get {
			return GetCamIndex();
		}
		set {
			SetCamIndex(value);
		}
	}

	// Methods used to access the C# reference representing the sensor mapped to 
	// this native memory.
	internal Sensor Sensor {
		get {
			// Returns null once the Sensor has been collected or the handle released.
			return mSensorRef.Target as Sensor;
		}
		set {
			mSensorRef.Target = value;
		}
	}

	// Cleanup flag to check whether this handle has already been cleaned up.
	private bool mIsCleanedUp = false;

	// Global reference to the C# Sensor Class. A weak ref is used to avoid circular references.
	private WeakReference mSensorRef = new WeakReference(null);
	#endregion
}
#endregion

}
