/*
 * Declares the Win32 CopyFileEx import with its callback delegate and enums, so managed code can
 * copy a file, get progress calls during the copy, and stop it either from the callback or through
 * the cancel pointer.
 */
namespace VALRADOR.Data.IO {
    using System;
    using System.Runtime.InteropServices;

    /// <summary>kernel32's CopyFileEx, which copies with progress callbacks and a cancel flag.</summary>
    internal static class NativeMethods {
        /// <summary>
        /// The system calls this during the copy with byte totals, and the value it returns tells
        /// the copy to go on or stop.
        /// </summary>
        internal delegate CopyProgressResult CopyProgressRoutine(
            long totalFileSize,
            long totalBytesTransferred,
            long streamSize,
            long streamBytesTransferred,
            uint streamNumber,
            CopyProgressCallbackReason callbackReason,
            IntPtr sourceFile,
            IntPtr destinationFile,
            IntPtr data);

        internal enum CopyProgressResult : uint {
            ProgressContinue = 0,
            ProgressCancel = 1
        }

        internal enum CopyProgressCallbackReason : uint {
        }

        [Flags]
        internal enum CopyFileFlags : uint {
            AllowDecryptedDestination = 0x8
        }

        /// <summary>
        /// SetLastError keeps the Win32 error code for Marshal.GetLastWin32Error when the call
        /// returns false, and Unicode binds the wide-character entry point.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool CopyFileEx(
            string existingFileName,
            string newFileName,
            CopyProgressRoutine progressRoutine,
            IntPtr data,
            IntPtr cancel,
            CopyFileFlags copyFlags);
    }
}
