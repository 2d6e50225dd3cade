using System;
using System.Runtime.InteropServices;

namespace VALRADOR.Windows {
    /// <summary>
    /// This object may be used to encapsulate a block of unmanaged memory 
    /// that can be garbage collected using standard .NET methods.
    /// </summary>
    public class DisposableBuffer : IDisposable {

        #region Private Fields

        /// <summary>
        /// Pointer to the actual buffer of unmanaged memory.
        /// </summary>
        unsafe private byte *pBuffer;

        /// <summary>
        /// Size of <see cref="pBuffer"/>.
        /// </summary>
        private int size;

        /// <summary>
        /// True if this object has been disposed.
        /// </summary>
        private bool disposed;

        #endregion


        /// <summary>
        /// Size of hte <see cref="Buffer"/> inelemens.
        /// </summary>
        public int Size {
            get { return size; }
        }

        /// <summary>
        /// A pointer to the buffer itself.  Recall that this object does not
        /// copy this data into managed memory, it simple allows it to be
        /// garbage collected - this is for performance.
        /// </summary>
        unsafe public byte* Buffer {
            // The pointer is valid only until Dispose; after that it is null.
            get { return pBuffer; }
        }

        /// <summary>
        /// Constructs the buffer allocating the specified amount of 
        /// unmanaged memory.
        /// </summary>
        /// <param name="size">Size of the buffer to allocate.</param>
        unsafe public DisposableBuffer(int size) {
            this.size = size;
            this.disposed = false;
            // The memory comes from the process heap outside the garbage collector. Its contents
            // are not cleared.
            this.pBuffer = (byte*)Marshal.AllocHGlobal(size).ToPointer();
            if (pBuffer == null) {
                throw new OutOfMemoryException("Failed to allocate RRCPBuffer of size " + size);
            }
        }

        /// <summary>
        /// Release this instance of teh buffer back to the pool.
        /// </summary>
        public virtual void Release() {
            // This is virtual so a derived buffer can do something other than free, such as go
            // back to a pool. Here it frees.
            Dispose();
        }

        /// <summary>
        /// Called by the garbage collector when it releases this object.  This
        /// method should release all unmanaged resources used by this object.
        /// </summary>
        ~DisposableBuffer() {
            Dispose(false);
        }

        #region IDisposable Members

        /// <summary>
        /// Disposes this object - calls the Dispose(bool) method with the
        /// disposing parameter set to true.
        /// </summary>
        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Called when this object is either disposed by calling Dispose method
        /// directly, or by the finalized.  If disposing is true, this object
        /// called Dispose directly.  If disposing is false this method is called
        /// by the Finalize.  In either case the unmanaged buffer is freed.
        /// </summary>
        /// <param name="disposing">
        /// True if this object has been disposed, false if this object is being
        /// finalized.
        /// </param>
        unsafe protected virtual void Dispose(bool disposing) {
            if (disposed) {
                return;
            }
            // The flag is set first so a second Dispose, or the finalizer after Dispose, never
            // frees twice.
            disposed = true;
            // The memory is freed whether disposing or finalizing, since nothing else tracks
            // unmanaged memory.
            if (pBuffer != null) {
                IntPtr handle = new IntPtr(pBuffer);
                Marshal.FreeHGlobal(handle);
                // Clearing the pointer makes Buffer return null instead of a freed address.
                pBuffer = null;
            }
        }

        #endregion
    }
}
