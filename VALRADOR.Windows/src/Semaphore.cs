using System;
using System.Threading;

namespace VALRADOR.Windows {
    /// <summary>
    /// Counting semaphore. A negative value is the number of threads blocked in Down; for example,
    /// -2 means two waiters.
    /// </summary>
    public class Semaphore : IDisposable {

        #region Private Fields

        /// <summary>
        /// The semaphore value.
        /// </summary>
        private int sem;
        private Mutex semLock;
        /// <summary>
        /// Counts its releases, so two Ups before a waiter wakes release two waiters.
        /// </summary>
        private System.Threading.Semaphore waitEvent;
        private AutoResetEvent releaseEvent;
        /// <summary>
        /// This is volatile because woken waiters read it without holding the mutex.
        /// </summary>
        private volatile bool releasingAll = false;
        private bool isDisposed;

        #endregion

        #region Public Methods

        /// <summary>
        /// Construct the semapore with the specified initial count.
        /// </summary>
        /// <param name="initialCount">The initial value for this semaphore.
        /// </param>
        public Semaphore(int initialCount) {
            sem = initialCount;
            releasingAll = false;
            waitEvent = new System.Threading.Semaphore(0, int.MaxValue);
            releaseEvent = new AutoResetEvent(false);
            semLock = new Mutex(false);
        }

        /// <summary>
        /// Gets the current value of the semaphore.
        /// </summary>
        public int Count {
            get { return sem; }
        }

        /// <summary>
        /// Releases all threads currently waiting on this semaphore and sets
        /// the value of the semaphore forcibly to the specified amount.  This
        /// method will resume all threads waiting for access to the resource,
        /// and will return to the caller only after all these threads have
        /// been resumed.  This method only signals threads that have reached
        /// the Down method prior to the Up being called.
        /// </summary>
        /// <param name="newSemValue">The value of the semaphore after this
        /// method completes.</param>
        public void ReleaseAll(int newSemValue) {
            // The mutex is held for the whole release, so no Down or Up can interleave. A Mutex is
            // owned by its thread, so it is released on this same thread.
            semLock.WaitOne();
            releasingAll = true;
            // Each Release lets one waiter through. Waiting on releaseEvent after each one keeps the
            // waiters acknowledging in turn. For example, -3 takes three rounds.
            while (sem < 0) {
                sem++;
                waitEvent.Release();
                // ensures atomicity
                releaseEvent.WaitOne();
            }
            // The new value replaces the count outright, even if it was positive.
            sem = newSemValue;
            releasingAll = false;
            semLock.ReleaseMutex();
        }

        /// <summary>
        /// Decrements the semaphore and checks to see wether it is negative.
        /// If the value of the semaphore becomes negative, it waits until it
        /// is released (by Up or ReleaseAll).
        /// </summary>
        /// <returns>True if this thread has passed down successfully.  False
        /// if software interruption was detected.</returns>
        public bool Down() {
            semLock.WaitOne();
            if (sem > 0) {
                sem--;
                semLock.ReleaseMutex();
                return true;
            }
            // The decrement registers this thread as a waiter before the mutex is released, so a
            // later Up sees sem < 0 and signals.
            sem--;
            semLock.ReleaseMutex();
            waitEvent.WaitOne();
            // Read once: ReleaseAll may clear the flag as soon as the last waiter acknowledges.
            bool released = releasingAll;
            // This acknowledges the wake-up so ReleaseAll can move on to the next waiter.
            if (released) {
                releaseEvent.Set();
            }
            // False means the thread was woken by ReleaseAll rather than by Up.
            return !released;
        }

        /// <summary>
        /// Releases one waiting thread at a time, in the order in which they
        /// executed Down calls.  
        /// </summary>
        public void Up() {
            semLock.WaitOne();
            if (sem < 0) {
                waitEvent.Release();
                sem++;
            }
            else {
                sem++;
            }
            semLock.ReleaseMutex();
        }

        /// <summary>
        /// The destructor for this object.
        /// </summary>
        ~Semaphore() {
            Dispose(false);
        }

        /// <summary>
        /// Disposes all the native resources used by this class, releases all
        /// threads which are currently waiting for this semaphore to be
        /// raised.
        /// </summary>
        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes all the native resources used by this class, releases all
        /// threads which are currently waiting to proceed if the parameter is
        /// true.  If this method gets called by a user's code, then the
        /// parameter should be true.  If called by a runtime, then the
        /// parameter should be false.  
        /// </summary>
        /// <param name="disposing">True if this method is called by the user's
        /// code; false if called by the runtime.</param>
        private void Dispose(bool disposing) {
            if (isDisposed) {
                return;
            }
            isDisposed = true;
            if (disposing) {
                // Waiters are woken, and get false from Down, before the handles they wait on are
                // closed.
                ReleaseAll(0);
                releaseEvent.Close();
                semLock.Close();
                waitEvent.Close();
            }
        }

        #endregion
    }
}
