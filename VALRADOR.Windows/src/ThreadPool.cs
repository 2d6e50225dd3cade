using System;
using System.Collections.Generic;
using System.Threading;

namespace VALRADOR.Windows
{
	/// <summary>
	/// A thread pool with work items of the type T.
	/// </summary>
	/// <typeparam name="T">The type of work items.</typeparam>
	public class ThreadPool<T> : IDisposable
	{
		private class ThreadPoolWorkItem<T_Data>
		{
			public ThreadPoolTask<T_Data> Task;
			public T_Data Data;

			public ThreadPoolWorkItem(ThreadPoolTask<T_Data> task, T_Data data)
			{
				Task = task;
				Data = data;
			}
		}

		private Semaphore semTasks;
		private string name;
		private uint maxThreads;
		private List<Thread> threads;
		private Queue<ThreadPoolWorkItem<T>> callbacks;
		private bool running;
		private ThreadPoolUnhandleExceptionHandler exHandler;

		private object internalLock;
		private int threadNumber;

		/// <summary>
		/// The maximum number of threads in the pool.
		/// Decreasing the max number of threads may not
		/// result in immediate reduction, since some threads may be
		/// in middle of work items.
		/// </summary>
		public uint MaxThreads
		{
			get { return maxThreads; }
			set
			{
				maxThreads = value;
				// A negative count means threads are blocked waiting. Each Up wakes one so it can
				// see the pool is over the limit and exit; busy threads leave after their current
				// item.
				while (threads.Count > maxThreads && semTasks.Count < 0)
					semTasks.Up(); // wakes idle threads so the surplus ones can exit
			}
		}

		/// <summary>
		/// The name of the thread pool.
		/// </summary>
		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="maxThreads">The max number of threads.</param>
		/// <param name="name">Name of the thread pool.</param>
		/// <param name="exHandler">
		/// Function to call when a thread enounters an unhandled
		/// exception.
		/// </param>
		public ThreadPool(uint maxThreads, string name, ThreadPoolUnhandleExceptionHandler exHandler)
		{
			semTasks = new Semaphore(0);
			threads = new List<Thread>();
			callbacks = new Queue<ThreadPoolWorkItem<T>>();
			running = true;
			this.name = name;
			this.maxThreads = maxThreads;
			this.exHandler = exHandler;
			internalLock = new object();
			threadNumber = 0;
		}

		/// <summary>
		/// Disposer.
		/// </summary>
		public void Dispose()
		{
			// Clearing the queue drops any pending items. Workers see running as false, or a
			// failed Down, and stop.
			lock (internalLock)
			{
				running = false;
				semTasks.ReleaseAll(0);
				semTasks.Dispose();
				callbacks.Clear();
				threads.Clear();
			}
		}

		/// <summary>
		/// Enqueues a work item on the thread pool.
		/// </summary>
		/// <param name="task">The work item.</param>
		/// <param name="data">Data to pass to the work item.</param>
		public void EnqueueWorkItem(ThreadPoolTask<T> task, T data)
		{
			if (!running)
				throw new ObjectDisposedException("Cannot enqueue work item in thread pool " + (name == null ? "(null)" : name) + " because the thread pool is disposed.");

			ThreadPoolWorkItem<T> item = new ThreadPoolWorkItem<T>(task, data);

			Thread thread;

			lock (internalLock)
			{
				// A new thread is started only when no thread is idle (count >= 0) and the pool is
				// below its limit. The check and the enqueue share the lock, so two callers cannot
				// both see the same idle thread.
				if (semTasks.Count >= 0 && threads.Count < maxThreads)
				{
					thread = new Thread(new ThreadStart(runThread));
					thread.Name = name + " - Thread #" + (threadNumber++).ToString();
					threads.Add(thread);
					thread.Start();
				}
				callbacks.Enqueue(item);
				semTasks.Up();
			}
		}

		private void runThread()
		{
			while (running)
			{
				// A false return ends the loop, as happens once Dispose releases and disposes the
				// semaphore; so does a semaphore that Dispose closed just before this Down.
				try
				{
					if (!semTasks.Down())
						break;		// something went wrong; maybe disposed?
				}
				catch (ObjectDisposedException)
				{
					break;
				}

				ThreadPoolWorkItem<T> item = null;

				lock (internalLock)
				{
					// A thread woken to shrink the pool leaves only when no item is queued, so an
					// item enqueued with that wake-up is still taken; the thread leaves after it.
					if (threads.Count > maxThreads && callbacks.Count == 0)			// remove session that made us over number
					{
						threads.Remove(Thread.CurrentThread);
						break;
					}

					if (callbacks.Count > 0)
						item = callbacks.Dequeue();
				}

				if (item != null)
				{
					// Without a handler, an exception from the task ends the worker thread with
					// the exception unhandled.
					if (exHandler != null)
					{
						try
						{
							item.Task(item.Data);
						}
						catch (Exception ex)
						{
							exHandler(ex);
						}
					}
					else
					{
						item.Task(item.Data);
					}

					lock (internalLock)
					{
						if (threads.Count > maxThreads)		// remove thread if beyond max
						{
							threads.Remove(Thread.CurrentThread);
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Task for a thread pool work item.
		/// </summary>
		/// <param name="data">Data passed to the work item.</param>
		public delegate void ThreadPoolTask<T_Data>(T_Data data);

		/// <summary>
		/// Delegate type for work item exception handling.
		/// </summary>
		/// <param name="ex">The exception the work item request threw.</param>
		public delegate void ThreadPoolUnhandleExceptionHandler(Exception ex);
	}
}
