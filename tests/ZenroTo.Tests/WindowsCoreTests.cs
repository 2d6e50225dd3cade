/*
 * Tests small concurrency and utility types: a fixed pool of buffers that blocks while all are
 * out, a worker thread pool, a counting semaphore with a release-all, unsigned ranges with both
 * ends included, and a markup extension that creates an instance of a type. Blocking cases run on
 * Task.Run. They check that a short wait times out before the releasing call and succeeds after
 * it.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using VALRADOR.Windows;
using VALRADOR.Windows.Markup;
using Xunit;

namespace ZenroTo.Tests {
    public class WindowsCoreTests {
        [Fact]
        public void DisposableBufferPoolHandsOutWaitsAndTakesBack() {
            // The pool holds two buffers of 16, so a third GetBuffer blocks until a is released
            // and then receives that same buffer.
            var pool = new DisposableBufferPool(2, 16);
            PooledDispoableBuffer a = pool.GetBuffer();
            PooledDispoableBuffer b = pool.GetBuffer();
            Assert.NotSame(a, b);
            Assert.Equal(16, a.Size);
            Task<PooledDispoableBuffer> waiting = Task.Run(() => pool.GetBuffer());
            Assert.False(waiting.Wait(200));
            a.Release();
            Assert.True(waiting.Wait(2000));
            Assert.Same(a, waiting.Result);
            pool.Dispose();
        }

        [Fact]
        public void ThreadPoolRunsEveryQueuedItem() {
            // Three threads, with a handler that swallows every exception.
            var pool = new ThreadPool<int>(3, "test", ex => { });
            var done = new List<int>();
            // The first batch leaves every thread idle and waiting; the second arrives all at once.
            foreach (int count in new[] { 3, 20 }) {
                var all = new CountdownEvent(count);
                for (int i = 0; i < count; i++) {
                    pool.EnqueueWorkItem(n => { lock (done) done.Add(n); all.Signal(); }, i);
                }
                Assert.True(all.Wait(5000));
                // The pause lets the threads go idle again before the next batch arrives.
                Thread.Sleep(100);
            }
            // 3 + 20 items, each run exactly once.
            Assert.Equal(23, done.Count);
            pool.Dispose();
        }

        [Fact]
        public void SemaphoreDownBlocksUntilUpAndFailsOnReleaseAll() {
            var sem = new VALRADOR.Windows.Semaphore(0);
            Task<bool> down = Task.Run(() => sem.Down());
            Assert.False(down.Wait(200));
            sem.Up();
            Assert.True(down.Wait(2000));
            Assert.True(down.Result);
            // A waiter woken by ReleaseAll gets false, however soon ReleaseAll clears its flag.
            for (int i = 0; i < 500; i++) {
                Task<bool> released = Task.Run(() => sem.Down());
                // Count goes below zero once the task is waiting inside Down, so ReleaseAll is
                // called only after a waiter exists.
                while (sem.Count >= 0) {
                    Thread.Sleep(1);
                }
                sem.ReleaseAll(0);
                Assert.False(released.Result);
            }
            sem.Dispose();
        }

        [Fact]
        public void ULongRangeIntersectsAndUnites() {
            // 5..10 and 11..15 share no value but touch, so they unite into 5..15, while 13..15
            // leaves a gap and gives null for both intersection and union.
            var a = new ULongRange(5, 10);
            var overlapping = new ULongRange(8, 20);
            var adjacent = new ULongRange(11, 15);
            var apart = new ULongRange(13, 15);
            ULongRange both = a.Intersection(overlapping);
            Assert.Equal(8UL, both.Min);
            Assert.Equal(10UL, both.Max);
            Assert.False(a.Intersects(adjacent));
            Assert.Null(a.Intersection(apart));
            Assert.True(a.CanUnion(adjacent));
            Assert.Equal(15UL, a.Union(adjacent).Max);
            Assert.False(a.CanUnion(apart));
            Assert.Null(a.Union(apart));
            // Union works in either order, keeping the smaller Min.
            Assert.Equal(5UL, new ULongRange(11, 15).Union(a).Min);
        }

        [Fact]
        public void CreateTypeMakesAnInstanceOfTheType() {
            // ProvideValue accepts either a Type or a type name; it is passed null for the service
            // provider.
            Assert.IsType<List<int>>(new CreateTypeExtension { Type = typeof(List<int>) }.ProvideValue(null));
            Assert.IsType<Version>(new CreateTypeExtension { TypeName = "System.Version" }.ProvideValue(null));
        }
    }
}
