/*
 * Declares the native memory layouts for time data: a time-zone record with explicit byte offsets,
 * a date-time of eight 16-bit fields, and a result-code enum. NativeMethods copies SystemTime to
 * and from unmanaged memory when it sets or reads the system time.
 */
using System;
using System.Runtime.InteropServices;

namespace VALRADOR.Windows
{
	public enum GET_TZI_RESULT : uint
	{
		TIME_ZONE_ID_UNKNOWN = 0,
		TIME_ZONE_ID_STANDARD = 1,
		TIME_ZONE_ID_DAYLIGHT = 2,
		TIME_ZONE_ID_INVALID = 0xFFFFFFFF,
	}

	/// <summary>
	/// Offsets follow the native layout: a 4-byte signed bias, 64-byte name fields and 16-byte
	/// SystemTime fields, for 172 bytes in all.
	/// </summary>
	[StructLayout(LayoutKind.Explicit)]
	public struct TIME_ZONE_INFORMATION
	{
		[FieldOffset(0)]
		public int Bias;

		[FieldOffset(4)]
		[CLSCompliant(false)]
		public unsafe fixed byte StandardName[64];

		[FieldOffset(68)]
		public SystemTime StandardDate;

		/// <summary>
		/// 84 is 68 plus the 16-byte SystemTime, so resizing any field shifts every later offset.
		/// </summary>
		[FieldOffset(84)]
		public int StandardBias;

		[FieldOffset(88)]
		[CLSCompliant(false)]
		public unsafe fixed byte DaylightName[64];

		[FieldOffset(152)]
		public SystemTime DaylightDate;

		[FieldOffset(168)]
		public int DaylightBias;
	}

	[StructLayout(LayoutKind.Explicit)]
	public struct SystemTime
	{
		[FieldOffset(0)]
		public UInt16 year;

		[FieldOffset(2)]
		public UInt16 month;

		[FieldOffset(4)]
		public UInt16 dayOfWeek;

		[FieldOffset(6)]
		public UInt16 day;

		[FieldOffset(8)]
		public UInt16 hour;

		[FieldOffset(10)]
		public UInt16 minute;

		[FieldOffset(12)]
		public UInt16 second;

		/// <summary>
		/// This last field ends at byte 16, the size that TIME_ZONE_INFORMATION reserves for each
		/// SystemTime.
		/// </summary>
		[FieldOffset(14)]
		public UInt16 milliseconds;
	}
}
