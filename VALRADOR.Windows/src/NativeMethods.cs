using System;
using System.Runtime.InteropServices;

namespace VALRADOR.Windows
{
	public static class NativeMethods
	{
		#region Constants

		public const int MAX_PATH = 260;
		/// <summary>
		/// Returned by SetFilePointer on failure. It is also a valid low half of a large position,
		/// so SetLastError must be checked to tell the two apart.
		/// </summary>
		public const uint INVALID_SET_FILE_POINTER = 0xFFFFFFFF;
		#endregion

		#region Kernel_32 Imports

		[DllImport("kernel32.dll")]
		public static extern bool SetSystemTime(IntPtr pTime);

		[DllImport("kernel32.dll")]
		public static extern bool GetSystemTime(IntPtr pTime);

		[DllImport("kernel32.dll", SetLastError = true)]
		public static extern uint SetFilePointer(IntPtr hFile, int lDistanceToMove, IntPtr lpDistanceToMoveHigh, MoveMethods dwMoveMethod);

		[DllImport("kernel32.dll", SetLastError = true)]
		public static extern bool SetFilePointerEx(IntPtr hFile, long liDistanceToMove, out long lpNewFilePointer, MoveMethods dwMoveMethods);

		/// <summary>
		/// The pointer overloads read or write raw memory; the caller must pin the buffer and keep
		/// the length within it. The last argument is the overlapped pointer and is passed as zero
		/// for synchronous I/O.
		/// </summary>
		[DllImport("kernel32.dll", SetLastError = true)]
		[CLSCompliant(false)]
		public static unsafe extern bool WriteFile(IntPtr hFile, void* lpBuffer, uint nNumberOfBytesToWrite, out uint lpNumberOfBytesWritten, IntPtr nullPtr);

		[DllImport("kernel32.dll", SetLastError = true)]
		public static extern bool WriteFile(IntPtr hFile, byte[] lpBuffer, uint nNumberOfBytesToWrite, out uint lpNumberOfBytesWritten, IntPtr nullPtr);

		[DllImport("kernel32.dll", SetLastError = true)]
		[CLSCompliant(false)]
		public static unsafe extern bool ReadFile(IntPtr hFile, void* lpBuffer, uint nNumberOfBytesToRead, out uint lpNumberOfBytesRead, IntPtr setToNull);

		[DllImport("kernel32.dll", SetLastError = true)]
		public static extern bool ReadFile(IntPtr hFile, byte[] lpBuffer, uint nNumberOfBytesToRead, out uint lpNumberOfBytesRead, IntPtr setToNull);

		[DllImport("kernel32.dll", SetLastError = true)]
		public static extern IntPtr CreateFile(string lpFileName, CreateFileAccessFlags dwDesiredAccess, FileShareModeFlags dwShareMode, IntPtr lpSecurityAttributes, CreationDispostionFlags dwCreationDispostion, FileAttributeFlags dwFlagsAndAttributes, IntPtr hTemplateFile);

		[DllImport("kernel32.dll", SetLastError = true)]
		public static extern FileAttributeFlags GetFileAttributes(string lpFileName);

		[DllImport("kernel32.dll")]
		public static extern bool CloseHandle(IntPtr hObject);

		[DllImport("MSVCRT.DLL", SetLastError = false)]
		[CLSCompliant(false)]
		public static unsafe extern void* memcpy(void* dest, void* src, uint count);

		[DllImport("msvcrt.dll", SetLastError = false)]
		[CLSCompliant(false)]
		public static unsafe extern IntPtr memset(void* dest, int data, uint count);

		/// <summary>
		/// No SetLastError here, so Marshal.GetLastWin32Error is not reliable after this call.
		/// </summary>
		[DllImport("kernel32.dll")]
		[CLSCompliant(false)]
		public static unsafe extern bool DeviceIoControl(
			IntPtr hDevice,
			uint dwIoControlCode,
			byte* lpInBuffer,
			uint nInBufferSize,
			byte* lpOutBuffer,
			uint nOutBufferSize,
			uint* lpBytesReturned,
			void* lpOverlapped
		);

		#endregion

		#region Enumerations and Nested Structs

		public enum WaitObjectRtn : uint
		{
			WAIT_OBJECT_0 = 0x0,
			WAIT_TIMEOUT = 0x258
		}

		public enum CreateFileAccessFlags : uint
		{
			QUERY_ACCESS = 0,
			GENERIC_READ = 0x80000000,
			GENERIC_WRITE = 0x40000000
		}

		public enum CreationDispostionFlags : uint
		{
			CREATE_NEW = 1,
			CREATE_ALWAYS = 2,
			OPEN_EXISTING = 3,
			OPEN_ALWAYS = 4,
			TRUNCATE_EXISTING = 5,
			OPEN_FOR_LOADER = 6
		}

		public enum FileShareModeFlags : uint
		{
			FILE_SHARE_NONE = 0,
			FILE_SHARE_READ = 0x00000001,
			FILE_SHARE_WRITE = 0x00000002,
			FILE_SHARE_DELETE = 0x00000004
		}

		public enum FileAttributeFlags : uint
		{
			NONE = 0,
			FILE_ATTRIBUTE_READONLY = 0x00000001,
			FILE_ATTRIBUTE_HIDDEN = 0x00000002,
			FILE_ATTRIBUTE_SYSTEM = 0x00000004,
			FILE_ATTRIBUTE_ARCHIVE = 0x00000020,
			FILE_ATTRIBUTE_NORMAL = 0x00000080,
			FILE_ATTRIBUTE_TEMPORARY = 0x00000100,
			FILE_ATTRIBUTE_OFFLINE = 0x00001000,
			FILE_ATTRIBUTE_ENCRYPTED = 0x00004000
		}

		public enum PARTITION_ATTRIBUTES : uint
		{
			PARTITION_ATTRIBUTE_EXPENDABLE = 0x1,
			PARTITION_ATTRIBUTE_READONLY = 0x2,
			PARTITION_ATTRIBUTE_AUTOFORMAT = 0x4,
			PARTITION_ATTRIBUTE_ACTIVE = 0x8,
			/// <summary>
			/// Shares the value 0x8 with ACTIVE, so the two cannot be told apart when the flags are
			/// tested.
			/// </summary>
			PARTITION_ATTRIBUTE_BOOT = 0x8,
			PARTITION_ATTRIBUTE_MOUNTED = 0x10
		}

		public enum MoveMethods : uint
		{
			FILE_BEGIN = 0,
			FILE_CURRENT = 1,
			FILE_END = 2
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct FILETIME
		{
			public uint dwLowDateTime;
			public uint dwHighDateTime;
		}
		/// <summary>
		/// Marshalled with ByValTStr, so the strings use the platform's default character set
		/// unless one is given; a change of charset changes the struct's size.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public unsafe struct PARTINFO
		{
			public uint cbSize;									// Size in Bytes of the *this* structure, as provided by the caller.  Should always be 256 at the moment.
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
			public string szPartitionName;  // Null-terminated Unicode string containing the name of the partition, which should reflect the OEM that is writing it.
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
			public string szFileSys;			 // Null-terminated Unicode string containing type of file system (should be the empty string for uncleanly shutdown paritions)
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
			public string szVolumeName;					// Null-terminated Unicode string containg name of the partition as it appears to the user
			public ulong snNumSectors;           								// The number of sectors in the partition
			public FILETIME ftCreated;                        // Timestamp of when the partition is created
			public FILETIME ftLastModified;                   // Timestamp of when the partition was last written to
			public PARTITION_ATTRIBUTES dwAttributes;
			public byte bPartType;
		}
		public const uint FILE_DEVICE_PHYSICAL_NETCARD = 0x00000017;
		public const uint FILE_ANY_ACCESS = 0x00000000;

		public enum IOCTL_METHOD : uint
		{
			METHOD_BUFFERED = 0x00000000,
			METHOD_OUT_DIRECT = 0x00000002
		}

		public const string DD_NDIS_DEVICE_NAME = "NDS0:";

		private const int MAXPNAMELEN = 32;

		#region Audio

		/// <summary>
		/// Passing this device ID lets the system pick a suitable wave device.
		/// </summary>
		public const uint WAVE_MAPPER = 0xFFFFFFFF;

		private const int WAVERR_BASE = 32;
		private const int MMSYSERR_BASE = 0;

		public const int WAVE_FORMAT_PCM = 1;

		public enum MMSYSERR : int
		{
			NOERROR = 0,                      /* no error */
			ERROR = (MMSYSERR_BASE + 1),  /* unspecified error */
			BADDEVICEID = (MMSYSERR_BASE + 2),  /* device ID out of range */
			NOTENABLED = (MMSYSERR_BASE + 3),  /* driver failed enable */
			ALLOCATED = (MMSYSERR_BASE + 4),  /* device already allocated */
			INVALHANDLE = (MMSYSERR_BASE + 5),  /* device handle is invalid */
			NODRIVER = (MMSYSERR_BASE + 6),  /* no device driver present */
			NOMEM = (MMSYSERR_BASE + 7),  /* memory allocation error */
			NOTSUPPORTED = (MMSYSERR_BASE + 8),  /* function isn't supported */
			BADERRNUM = (MMSYSERR_BASE + 9),  /* error value out of range */
			INVALFLAG = (MMSYSERR_BASE + 10), /* invalid flag passed */
			INVALPARAM = (MMSYSERR_BASE + 11), /* invalid parameter passed */
			HANDLEBUSY = (MMSYSERR_BASE + 12), /* handle being used */
										 /* simultaneously on another */
										 /* thread (eg callback) */
			INVALIDALIAS = (MMSYSERR_BASE + 13), /* specified alias not found */
			BADDB = (MMSYSERR_BASE + 14), /* bad registry database */
			KEYNOTFOUND = (MMSYSERR_BASE + 15), /* registry key not found */
			READERROR = (MMSYSERR_BASE + 16), /* registry read error */
			WRITEERROR = (MMSYSERR_BASE + 17), /* registry write error */
			DELETEERROR = (MMSYSERR_BASE + 18), /* registry delete error */
			VALNOTFOUND = (MMSYSERR_BASE + 19), /* registry value not found */
			NODRIVERCB = (MMSYSERR_BASE + 20),  /* driver does not call DriverCallback */
			/// <summary>
			/// Equal to NODRIVERCB, marking the top of the range rather than a separate code.
			/// </summary>
			LASTERROR = (MMSYSERR_BASE + 20),  /* last error in range */
		}

		public delegate void AudioCallback(IntPtr hwi, uint uMsg, IntPtr dwInstance, IntPtr dwParam1, IntPtr dwParam2);

		/// <summary>
		/// Flags for the dwFlags parameter of waveInOpen() and waveOutOpen().
		/// </summary>
		public enum WaveOpenFlags : int
		{
			CALLBACK_TYPEMASK = 0x00070000,    /* callback type mask */
			CALLBACK_NULL = 0x00000000,    /* no callback */
			CALLBACK_WINDOW = 0x00010000,    /* dwCallback is a HWND */
			CALLBACK_TASK = 0x00020000,    /* dwCallback is a HTASK */
			CALLBACK_FUNCTION = 0x00030000,    /* dwCallback is a FARPROC */
			CALLBACK_THREAD = CALLBACK_TASK,/* thread ID replaces 16 bit task */
			CALLBACK_EVENT = 0x00050000,    /* dwCallback is an EVENT Handle */
			CALLBACK_MSGQUEUE = 0x00060000,
		};

		[StructLayout(LayoutKind.Sequential)]
		public struct WAVEHDR
		{
			public IntPtr lpData; //Pointer to Buffer Data
			public uint dwBufferLength;
			public uint dwBytesRecorded;
			public uint dwUser;
			public WaveHeaderFlags dwFlags;
			public uint dwLoops;
			public IntPtr lpNext;
			public uint reserved;
		};

		/// <summary>
		/// Flags can be combined, for example PREPARED | DONE once a prepared buffer has finished.
		/// </summary>
		[Flags]
		public enum WaveHeaderFlags : int
		{
			WHDR_DONE = 0x00000001,  /* done bit */
			WHDR_PREPARED = 0x00000002,  /* set if this header has been prepared */
			WHDR_BEGINLOOP = 0x00000004,  /* loop start block */
			WHDR_ENDLOOP = 0x00000008,  /* loop end block */
			WHDR_INQUEUE = 0x00000010,  /* reserved for driver */
		}

		/// <summary>
		/// Mixes callback types with open options, so a value can be ORed from both groups.
		/// </summary>
		public enum WaveCallbackType : int
		{
			CALLBACK_TYPEMASK = 0x00070000,    /* callback type mask */
			CALLBACK_NULL = 0x00000000,    /* no callback */
			CALLBACK_WINDOW = 0x00010000,    /* dwCallback is a HWND */
			CALLBACK_TASK = 0x00020000,    /* dwCallback is a HTASK */
			CALLBACK_FUNCTION = 0x00030000,    /* dwCallback is a FARPROC */
			CALLBACK_THREAD = CALLBACK_TASK,/* thread ID replaces 16 bit task */
			CALLBACK_EVENT = 0x00050000,   /* dwCallback is an EVENT Handle */
			CALLBACK_MSGQUEUE = 0x00060000,
			WAVE_FORMAT_DIRECT = 0x00000008,
			WAVE_NOMIXER = 0x00000080,
		};

		public enum WaveInCallbackMessages : uint
		{
			WIM_OPEN = 0x3BE,
			WIM_CLOSE = 0x3BF,
			WIM_DATA = 0x3C0,
		}

		public enum WaveOutCallbackMessages : uint
		{
			WOM_OPEN = 0x3BB,
			WOM_CLOSE = 0x3BC,
			WOM_DONE = 0x3BD,
		}

		[Flags]
		public enum WaveFormats : uint
		{
			WAVE_INVALIDFORMAT = 0x00000000,       /* invalid format */
			WAVE_FORMAT_1M08 = 0x00000001,       /* 11.025 kHz, Mono,   8-bit  */
			WAVE_FORMAT_1S08 = 0x00000002,       /* 11.025 kHz, Stereo, 8-bit  */
			WAVE_FORMAT_1M16 = 0x00000004,       /* 11.025 kHz, Mono,   16-bit  */
			WAVE_FORMAT_1S16 = 0x00000008,       /* 11.025 kHz, Stereo, 16-bit  */
			WAVE_FORMAT_2M08 = 0x00000010,       /* 22.05  kHz, Mono,   8-bit  */
			WAVE_FORMAT_2S08 = 0x00000020,       /* 22.05  kHz, Stereo, 8-bit  */
			WAVE_FORMAT_2M16 = 0x00000040,       /* 22.05  kHz, Mono,   16-bit  */
			WAVE_FORMAT_2S16 = 0x00000080,       /* 22.05  kHz, Stereo, 16-bit  */
			WAVE_FORMAT_4M08 = 0x00000100,       /* 44.1   kHz, Mono,   8-bit  */
			WAVE_FORMAT_4S08 = 0x00000200,       /* 44.1   kHz, Stereo, 8-bit  */
			WAVE_FORMAT_4M16 = 0x00000400,       /* 44.1   kHz, Mono,   16-bit  */
			WAVE_FORMAT_4S16 = 0x00000800,       /* 44.1   kHz, Stereo, 16-bit  */
		}

		public unsafe struct WAVEINCAPS
		{
			public ushort wMid;               /* manufacturer ID */

			public ushort wPid;               /* product ID */

			public uint vDriverVersion;       /* version of the driver */

			[CLSCompliant(false)]
			[MarshalAsAttribute(UnmanagedType.ByValTStr, SizeConst = 32)]
			public string szPname;           /* product name */

			public WaveFormats dwFormats;     /* formats supported */

			public ushort wChannels;          /* number of sources supported */

			public ushort wReserved1;         /* packing */
		}

		public enum WAVERR : int
		{
			NONE = 0,
			BADFORMAT = (WAVERR_BASE + 0),  /* unsupported wave format */
			STILLPLAYING = (WAVERR_BASE + 1),  /* still something playing */
			UNPREPARED = (WAVERR_BASE + 2),  /* header not prepared */
			SYNC = (WAVERR_BASE + 3),  /* device is synchronous */
			LASTERROR = (WAVERR_BASE + 3),  /* last error in range */
		}
		#endregion Audio
		#region MessageQueue

		[System.CLSCompliant(false)]
		public struct MSGQUEUEOPTIONS
		{
			public uint dwSize;

			public uint dwFlags;

			public uint dwMaxMessages;

			public uint cbMaxMessage;

			public bool bReadAccess;
		}

		/// <summary>
		/// A handle of -1. It is a mutable static field, so assigning to it changes the sentinel
		/// for every caller.
		/// </summary>
		public static IntPtr INVALID_HANDLE_VALUE = new IntPtr(-1);

		#endregion MessageQueue

		#endregion

		#region Helper Methods

		/// <summary>
		/// Produces month/day/year, two spaces, then hour:minute:second.milliseconds. Month, day
		/// and time fields are zero-padded to two digits, milliseconds to four, and the year is
		/// left unpadded. Example: 03/07/2024  09:05:02.0045.
		/// </summary>
		public static string SystemTimeToString(SystemTime time)
		{
			return (time.month.ToString("D2") + "/" + time.day.ToString("D2") + "/" + time.year + "  " + time.hour.ToString("D2") + ":" + time.minute.ToString("D2") + ":" + time.second.ToString("D2") + "." + time.milliseconds.ToString("D4"));
		}

		/// <summary>
		/// Marshals the struct into unmanaged memory because the native import takes a raw pointer.
		/// The buffer is freed after the call, but an exception from StructureToPtr would skip the
		/// free.
		/// </summary>
		public static bool SetSystemTime(SystemTime newTime)
		{
			// Size comes from the explicit layout of SystemTime, eight 16-bit fields, so 16 bytes.
			IntPtr ptr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(SystemTime)));
			Marshal.StructureToPtr(newTime, ptr, false);
			bool result = SetSystemTime(ptr);
			Marshal.FreeHGlobal(ptr);

			return result;
		}

		/// <summary>
		/// The native call fills unmanaged memory, which is then copied back into a managed
		/// SystemTime before the buffer is freed. The native return value is ignored here.
		/// </summary>
		public static SystemTime GetSystemTime()
		{
			IntPtr ptr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(SystemTime)));
			GetSystemTime(ptr);
			SystemTime result = (SystemTime)Marshal.PtrToStructure(ptr, typeof(SystemTime));
			Marshal.FreeHGlobal(ptr);

			return result;
		}

		public enum SeekOrigin : int
		{
			SEEK_SET = 0,
			SEEK_CUR = 1,
			SEEK_END = 2
		}

		/// <summary>
		/// Moves the file pointer with a 64-bit distance, so offsets beyond 4 GB work, unlike the
		/// 32-bit SetFilePointer. On failure it throws Win32Exception carrying the last Win32
		/// error, which is only valid because the import sets SetLastError.
		/// </summary>
		public static ulong SeekFile(IntPtr hFile, long distanceToMove, MoveMethods dwMoveMethod)
		{
			long result = 0;
			if (!SetFilePointerEx(hFile, distanceToMove, out result, dwMoveMethod))
			{
				throw new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error());
			}

			// The new position is reinterpreted bit for bit; a non-negative position keeps its
			// value, so the cast never changes a real file offset.
			return unchecked((ulong)result);
		}

		/// <summary>
		/// Packs an IOCTL code: device type in bits 16 and up, access in bits 14-15, function in
		/// bits 2-13 and method in bits 0-1. Function and access are not masked, so values too wide
		/// for their field spill into neighbouring fields.
		/// </summary>
		public static uint CTL_CODE(uint deviceType, uint function, IOCTL_METHOD method, uint access)
		{
			return ((deviceType << 16) | (access << 14) | (function << 2) | (uint)method);
		}

		/// <summary>
		/// Every NDIS code uses the physical netcard device type (0x17) and any-access (0).
		/// Example: function 0 with METHOD_OUT_DIRECT gives (0x17 &lt;&lt; 16) | 2 = 0x00170002.
		/// </summary>
		public static uint NDIS_CTL_CODE(uint function, IOCTL_METHOD method)
		{
			return CTL_CODE(NativeMethods.FILE_DEVICE_PHYSICAL_NETCARD, function, method, NativeMethods.FILE_ANY_ACCESS);
		}

		/// <summary>
		/// These are computed once at type initialisation from NDIS_CTL_CODE; function 6 is not
		/// defined here.
		/// </summary>
		public static readonly uint IOCTL_NDIS_QUERY_GLOBAL_STATS = NDIS_CTL_CODE(0x00000000, IOCTL_METHOD.METHOD_OUT_DIRECT);
		public static readonly uint IOCTL_NDIS_QUERY_ALL_STATS = NDIS_CTL_CODE(0x00000001, IOCTL_METHOD.METHOD_OUT_DIRECT);
		public static readonly uint IOCTL_NDIS_DO_PNP_OPERATION = NDIS_CTL_CODE(0x00000002, IOCTL_METHOD.METHOD_BUFFERED);
		public static readonly uint IOCTL_NDIS_QUERY_SELECTED_STATS = NDIS_CTL_CODE(0x00000003, IOCTL_METHOD.METHOD_OUT_DIRECT);
		public static readonly uint IOCTL_NDIS_ENUMERATE_INTERFACES = NDIS_CTL_CODE(0x00000004, IOCTL_METHOD.METHOD_BUFFERED);
		public static readonly uint IOCTL_NDIS_ADD_TDI_DEVICE = NDIS_CTL_CODE(0x00000005, IOCTL_METHOD.METHOD_BUFFERED);
		public static readonly uint IOCTL_NDIS_GET_LOG_DATA = NDIS_CTL_CODE(0x00000007, IOCTL_METHOD.METHOD_OUT_DIRECT);

		/// <summary>
		/// Variable-length struct: szName is declared with one byte, but the real name runs cbName
		/// bytes past it in the native buffer.
		/// </summary>
		[System.CLSCompliant(false)]
		public unsafe struct DEVDETAIL
		{
			public System.Guid guidDevClass;
			public uint dwReserved;
			public bool fAttached;
			public int cbName;
			public fixed byte szName[1];
		}

		#endregion
	}
}
