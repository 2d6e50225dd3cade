/*
 * Size limits for the binary trace format. TraceSize is computed once at type initialization by
 * adding the marshalled TraceHeader size to a fixed data size.
 */
using System.Runtime.InteropServices;

namespace VALRADOR.Data.IO.OSCORII
{
	static class DirspTypes
	{
		public const int MaxScaledData = 44 * 256;
		public const int MaxTraceData = 2193 * 1024;
		public const int NumSaturatedBlockBytes = 122;
		
		public static int TraceSize = 2257408 + Marshal.SizeOf(typeof(TraceHeader));
	}
}
