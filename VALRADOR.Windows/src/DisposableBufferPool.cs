using System;
using System.Collections.Generic;
using System.Threading;

namespace VALRADOR.Windows {
    /// <summary>
    /// A class that encapsulates a pool of pooled buffer instances. Enables the 
    /// caller to pre-allocate a certain number of buffers and return them to 
    /// the pool once it is done using them. Also optimizes on memory allocs 
    /// and garbage collection.
    /// </summary>
    public class DisposableBufferPool {

        #region Private Fields

        /// <summary>
        /// The number of buffers in the buffer pool.
        /// </summary>
        private int numBuffers;

        /// <summary>
        /// The size of each buffer in the pool
        /// </summary>
        private int buffSize;

        /// <summary>
        /// True if dispose has been called on this instance.
        /// </summary>
        private bool disposed;

        /// <summary>
        /// Event to signal the availability of one or more buffers.
        /// </summary>
        private ManualResetEvent buffEvent;

        /// <summary>
        /// Buffer pool collection.
        /// </summary>
        private List<PooledDispoableBuffer> buffers;

        /// <summary>
        /// Current number of waiting threads.
        /// </summary>
        private volatile int lockRefCount;

        #endregion


        /// <summary>
        /// Number of buffers in the pool.
        /// </summary>
        public int NumBuffers {
            get { return numBuffers; }
        }
        /// <summary>
        /// Size of each buffer in the pool.
        /// </summary>
        public int BufferSize {
            get { return buffSize; }
        }
        /// <summary>
        /// True if dispose explicitly called on this instance.
        /// </summary>
        public bool Disposed {
            get { return disposed; }
        }

        /// <summary>
        /// Constructs the pool with the specified number of buffers of the 
        /// specified size.
        /// </summary>
        /// <param name="numBuffers">Number of buffers to be pre-allocated in
        /// the pool.</param>
        /// <param name="buffSize">Size of each buffer in the pool.</param>
        public DisposableBufferPool(int numBuffers, int buffSize) {
            this.numBuffers = numBuffers;
            this.buffSize = buffSize;
            disposed = false;
            // 1 more than # of waiting threads, so we don't accidentally close 
            // the event while they are waiting for it
            lockRefCount = 1;
            if (numBuffers < 1) {
                throw new ArgumentException("Number of buffers must be " +
                    "greater than zero.", "numBuffers");
            }
            if (buffSize < 1) {
                throw new ArgumentException("Size of buffers must be greater " +
                    "than zero.", "buffSize");
            }
            // The event starts signalled because every buffer is in the list once construction
            // finishes.
            buffEvent = new ManualResetEvent(true);
            buffers = new List<PooledDispoableBuffer>();
            try {
                for (int i = 0; i < numBuffers; i++) {
                    buffers.Add(new PooledDispoableBuffer(this, buffSize));
                }
            }
            catch (Exception e) {
                // If any allocation fails, the buffers already made are freed and the event closed
                // before rethrowing, so a failed constructor leaves no unmanaged memory behind.
                foreach (PooledDispoableBuffer buff in buffers) {
                    try {
                        buff.Dispose();
                    }
                    catch (Exception) {
                        // Ignore
                    }
                }
                buffEvent.Close();
                throw e;
            }
        }

        /// <summary>
        /// Acquires a buffer from the pool. This function will block if no 
        /// buffers are available in the pool.
        /// </summary>
        /// <returns>A buffer from the pool.</returns>
        public PooledDispoableBuffer GetBuffer() {
            PooledDispoableBuffer retVal = null;
            // Wait for a buffer to become available
            Monitor.Enter(buffers);
            // This is a loop, not a single wait, because a ManualResetEvent wakes every waiter at
            // once and another thread may take the buffer first. Disposal also ends the wait.
            while (buffers.Count == 0 && !disposed) {
                // To avoid case where this thread adds more refs, however
                // dispose is called while we are waiting.
                lockRefCount++;
                // Release the lock because we may have to wait for a 
                // while.
                Monitor.Exit(buffers);
                // Waiting happens outside the lock so that ReturnBuffer and Dispose can take it to
                // signal the event.
                buffEvent.WaitOne();
                Monitor.Enter(buffers);
                lockRefCount--;
                // Last ref will need to close the buffEvent
                if (lockRefCount == 0) {
                    // The count only reaches zero after Dispose has dropped the extra reference
                    // taken in the constructor and every waiter has left. The last one out closes
                    // the event.
                    buffEvent.Close();
                }
            }
            // Disposal takes precedence over any buffers still in the list.
            if (disposed) {
                Monitor.Exit(buffers);
                throw new ObjectDisposedException("RRCPBufferPool");
            }
            // Buffers are taken from the front and returned at the back, so they cycle in order.
            retVal = buffers[0];
            buffers.Remove(retVal);
            // The event is reset only when the list is empty, so the next caller blocks. It stays
            // signalled after disposal so waiters are not stranded.
            if (buffers.Count == 0 && !disposed) {
                buffEvent.Reset();
            }
            Monitor.Exit(buffers);
            return retVal;
        }

        /// <summary>
        /// Returns this buffer to this pool.  Only buffers acquired from this 
        /// pool with the GetBuffer() method may returned using this method.
        /// </summary>
        /// <param name="buffer">A buffer that was originally acquired from 
        /// this pool.</param>
        /// <exception cref="ArgumentException">If the specified buffer was not 
        /// acquired using this pools GetBuffer() method.</exception>
        public void ReturnBuffer(PooledDispoableBuffer buffer) {
            if (buffer.Pool != this) {
                throw new ArgumentException("Buffers not acquired from this " +
                    "pool cannot be returned to it.", "buffer");
            }
            // This locks the same list object as GetBuffer and Dispose, so the list and the event
            // stay consistent.
            lock (buffers) {
                // If we are disposed - return without returning the buffer
                // to the buffer list, but make sure that the buffer 
                // dispose method gets called.
                if (disposed) {
                    // After disposal a returned buffer is freed instead of being pooled, since no
                    // caller can borrow it again.
                    try {
                        buffer.Dispose();
                    }
                    catch (Exception) {
                        // Ignore
                    }
                    return;
                }
                buffers.Add(buffer);
                // Wake up next waiting 
                buffEvent.Set();
            }
        }


        #region Disposal

        /// <summary>
        /// Finalizes this class.
        /// </summary>
        ~DisposableBufferPool() {
            // The finalizer passes false, so it only marks the pool disposed. The buffers and the
            // event are left to their own finalizers.
            Dispose(false);
        }

        /// <summary>
        /// Uses the logic in the protected version of this method to dispose 
        /// all buffers in this pool.
        /// </summary>
        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Called when this instance is either disposed via a call to public
        /// dispose method, or when it is finalized.
        /// </summary>
        /// <param name="disposing">True if this instance is disposing.  False
        /// if this instance is finalizing.</param>
        protected virtual void Dispose(bool disposing) {
            // This unlocked check is a fast path. The flag is checked again under the lock,
            // because two threads may pass this one together. A pool whose constructor threw has
            // no list to lock, and nothing to dispose.
            if (disposed || buffers == null) {
                return;
            }
            lock (buffers) {
                if (disposed) {
                    return;
                }
                disposed = true;
                if (disposing) {
                    foreach (PooledDispoableBuffer buff in buffers) {
                        try {
                            buff.Dispose();
                        }
                        catch (Exception) {
                            // Ignore
                        }
                    }
                    // Wake up all waiting threads
                    buffEvent.Set();
                    // This drops the extra reference from the constructor. The event is closed
                    // here only when no thread is still waiting on it.
                    lockRefCount--;
                    if (lockRefCount == 0) {
                        buffEvent.Close();
                    }
                }
            }
        }

        #endregion
    }
}
