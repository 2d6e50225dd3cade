// Stand-in for SlimDX (Direct3D 9): draws nothing. Core types of namespace SlimDX.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace SlimDX
{
    /// <summary>An HRESULT-like result code.</summary>
    public struct Result : IEquatable<Result>
    {
        public Result(int code)
        {
            Code = code;
        }

        public int Code { get; private set; }

        public bool Equals(Result other)
        {
            return Code == other.Code;
        }

        public override bool Equals(object obj)
        {
            return obj is Result && Equals((Result)obj);
        }

        public override int GetHashCode()
        {
            return Code;
        }

        public static bool operator ==(Result left, Result right)
        {
            return left.Code == right.Code;
        }

        public static bool operator !=(Result left, Result right)
        {
            return left.Code != right.Code;
        }
    }

    public class SlimDXException : Exception
    {
        public SlimDXException(string message)
            : base(message)
        {
            ResultCode = new Result(-1);
        }

        public Result ResultCode { get; protected set; }
    }

    /// <summary>Base of every device object; Dispose marks it disposed.</summary>
    public class ComObject : IDisposable
    {
        public bool Disposed { get; private set; }

        /// <summary>
        /// Only sets Disposed; SlimDX releases the underlying COM object.
        /// </summary>
        public void Dispose()
        {
            Disposed = true;
        }
    }

    /// <summary>A stream over a buffer's own bytes.</summary>
    public class DataStream : MemoryStream
    {
        public DataStream(byte[] buffer, int offset, int count)
            : base(buffer, offset, count, true)
        {
        }

        public DataStream(byte[] buffer)
            : base(buffer, true)
        {
        }

        /// <summary>Writes count structures of data, from offset, as their bytes.</summary>
        public void WriteRange<T>(T[] data, int offset, int count) where T : struct
        {
            int size = Marshal.SizeOf(typeof(T));
            var bytes = new byte[size];
            IntPtr scratch = Marshal.AllocHGlobal(size);
            try
            {
                for (int i = offset; i < offset + count; i++)
                {
                    Marshal.StructureToPtr(data[i], scratch, false);
                    Marshal.Copy(scratch, bytes, 0, size);
                    Write(bytes, 0, size);
                }
            }
            finally
            {
                Marshal.FreeHGlobal(scratch);
            }
        }
    }
}
