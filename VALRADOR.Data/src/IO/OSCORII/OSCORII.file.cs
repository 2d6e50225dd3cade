/*
 * Maps the binary OSCORII trace header onto a struct by fixed byte offsets, so its values can be
 * read straight from header bytes; TraceType names the byte stored at offset 12.
 */
using System.Runtime.InteropServices;
using VALRADOR.Data;

namespace VALRADOR.Data.IO.OSCORII
{
    /// <summary>
    /// Explicit offsets fix each field's position regardless of declaration order or packing;
    /// unsafe is needed for the fixed buffer.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    unsafe internal struct TraceHeader
    {
        public const    int Length              = 180;
        public const    int SaturedBlockDataLength  = 122;

        [FieldOffset(0)]    public          uint                traceID;
        [FieldOffset(4)]    public          uint                traceHeaderVersion;
        [FieldOffset(8)]    public          ushort              frequencyResolution;
        [FieldOffset(10)]   public          ushort              binsPerBlock;
        [FieldOffset(12)]   public          TraceType           traceType;

        /// <summary>
        /// traceType takes one byte at 12, so this reserved byte fills 13 and keeps scalingFactor
        /// at the two-byte boundary 14.
        /// </summary>
        [FieldOffset(13)]   public          byte                reserved0;
        [FieldOffset(14)]   public          ushort              scalingFactor;
        [FieldOffset(16)]   public          ulong               timestampFirstBlockStarted;
        [FieldOffset(24)]   public          ulong               timestampLastBlockCompleted;
        [FieldOffset(32)]   public          uint                startFrequency;
        [FieldOffset(36)]   public          uint                stopFrequency;
        [FieldOffset(40)]   public          uint                tracesUsed;
        [FieldOffset(44)]   public          uint                traceLength;
        [FieldOffset(48)]   public          uint                traceDataOffset;
        [FieldOffset(52)]   public          ushort              blocksPerTrace;
        [FieldOffset(54)]   public          ushort              saturatedBlockCount;
        /// <summary>
        /// Inline 122-byte buffer covering offsets 56 through 177, ending just before the 180 given
        /// by Length.
        /// </summary>
        [FieldOffset(56)]   public          fixed byte          saturatedBlocks[SaturedBlockDataLength];
    };

    /// <summary>
    /// Byte-backed to fit the one-byte slot at offset 12; names cover 1 to 15, so 0 or anything
    /// above 15 casts to an unnamed value.
    /// </summary>
    internal enum TraceType : byte
    {
        IntermediatePeakTrace   = 1,
        PersistentPeakTrace     = 2,
        AverageTrace            = 3,
        ReferenceTrace1         = 4,
        ReferenceTrace2         = 5,
        ReferenceTrace3         = 6,
        ReferenceTrace4         = 7,
        ReferenceTrace5         = 8,
        ReferenceTrace6         = 9,
        ReferenceTrace7         = 10,
        ReferenceTrace8         = 11,
        ReferenceTrace9         = 12,
        ReferenceTrace10        = 13,
        ReferenceTrace11        = 14,
        ReferenceTrace12        = 15,
    }
}
