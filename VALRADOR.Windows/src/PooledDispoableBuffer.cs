namespace VALRADOR.Windows {
    /// <summary>
    /// A <see cref="DisposableBuffer"/> that belongs to a <see cref="DisposableBufferPool"/> and
    /// goes back to it when released, instead of freeing its memory.
    /// </summary>
    public class PooledDispoableBuffer : DisposableBuffer {

        /// <summary>
        /// The pool this buffer was allocated by.
        /// </summary>
        public DisposableBufferPool Pool { get; private set; }

        /// <summary>
        /// Allocates a buffer of the specified size for the specified pool.
        /// </summary>
        /// <param name="pool">The pool that owns the buffer.</param>
        /// <param name="size">Size of the buffer to allocate.</param>
        public PooledDispoableBuffer(DisposableBufferPool pool, int size)
            : base(size) {
            Pool = pool;
        }

        /// <summary>
        /// Hands this buffer back to its pool.
        /// </summary>
        public override void Release() {
            Pool.ReturnBuffer(this);
        }
    }
}
