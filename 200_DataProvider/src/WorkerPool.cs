/*
 * Runs jobs on up to create_workers background threads. Enqueue starts a new Worker with the job
 * while fewer than that many exist, and otherwise adds the job to a queue. Each Worker runs its
 * first job, then blocks in dequeue for the next one until dequeue returns null. statusCode is
 * shared by all workers: 0 after construction, 1 once a worker thread starts, 2 after Shutdown.
 * Shutdown drops queued jobs, wakes waiting workers and stops every thread. _lock guards the queue
 * and the shutdown flag, and workersLock guards the worker list.
 */
using System;

namespace DataProvider
{
	internal class WorkerPool
	{
		public WorkerPool(ISessionLog sessionLog, int create_workers)
		{

			this.sessionLog = sessionLog;
			this.create_workers = create_workers;

			current_workers = 0;
			statusCode = 0; // alive

			workers = new RecordList2<Worker>();
			queue = new RecordList2<IErrorSink>();
		}

		public void Enqueue(IErrorSink task)
		{
			Worker worker = null;

			// Once Shutdown has set statusCode to 2, neither branch runs and the task is dropped
			// without notice.
			if (current_workers < create_workers && statusCode <= 1)
			{
				worker = create_worker(task);
			}

			if (worker == null && statusCode <= 1)
			{
				enqueue(task);

				if (IsLogging())
				{
					debug("add {0}", task.GetJobName());
				}
			}
		}

		public void Shutdown()
		{
			if (IsLogging())
			{
				debug("begin shutdown", "");
			}

			lock (_lock)
			{
				// A second call returns here, so the shutdown steps run once.
				if (shutdown_complete)
				{
					return;
				}

				statusCode = 2;

				shutdown_complete = true;

				queue.Clear();
				// PulseAll wakes every worker blocked in dequeue. Each one sees shutdown_complete
				// and gets null, which ends its loop.
				System.Threading.Monitor.PulseAll(_lock);
			}

			lock (workersLock)
			{
				ItemEnumerator<Worker> workerIter = workers.CreateEnumerator();
				while (workerIter.MoveNext())
				{
					Worker worker = workerIter.get_Current();

					// StopThread can wait up to its time limit for each worker, so Shutdown may
					// take that long per live thread.
					worker.StopThread();
				}

				workers.Clear();
			}

			if (IsLogging())
			{
				debug("end shutdown", "");
			}
		}

		internal bool IsLogging()
		{
			// This always returns false, so every debug and trace call guarded by it is skipped.
			return false;
		}

		private ISessionLog getTraceInformation()
		{
			return sessionLog;
		}

		private void enqueue(IErrorSink task)
		{
			lock (_lock)
			{
				if (statusCode <= 1)
				{
					queue.Add(task);

					MonitorSignals.Pulse(_lock);
				}
			}
		}

		private IErrorSink dequeue(Worker worker)
		{
			IErrorSink task;

			lock (_lock)
			{
				if (shutdown_complete)
				{
					return null;
				}

				// Waits until a job is queued or the pool shuts down; a wakeup that finds the queue
				// empty waits again, so only shutdown returns null here.
				while (queue.Length() <= 0 && !shutdown_complete)
				{
					if (IsLogging())
					{
						trace("[{0}] {1}", worker.GetLabel(), " <wait> ");
					}

					MonitorSignals.WaitOn(_lock);
				}

				if (queue.Length() <= 0)
				{
					return null;
				}

				// Jobs are taken from index 0, in the order enqueue added them.
				task = queue.GetAt(0);

				queue.Remove(task);

				if (IsLogging())
				{
					trace("[{0}] {1}", worker.GetLabel(), " <get> ");
				}
			}

			return task;
		}

		private Worker create_worker(IErrorSink task)
		{
			Worker worker;
			System.Threading.Thread thread;

			lock (workersLock)
			{
				worker = new Worker(this, task);
				thread = WorkerFactory.Instance.CreateThread(new System.Threading.ThreadStart(worker.ThreadMain));
				thread.IsBackground = true;

				worker.Attach(thread);

				workers.Add(worker);

				// Workers are never removed or counted down before Shutdown.
				current_workers++;

				// The new thread runs task directly, so its first job never passes through the
				// queue.
				worker.Start();

				if (IsLogging())
				{
					trace("add worker {0} with {1}", worker.GetLabel(), task.GetJobName());
				}
			}

			return worker;
		}

		private void debug(String fmt, String param)
		{
			Console.Out.WriteLine(StringUtil.rb(fmt, param));
		}

		private void trace(String fmt, String param1, String param2)
		{
			Console.Out.WriteLine(StringUtil.rb(fmt, param1, param2));
		}

		internal sealed class Worker : IValueHolder
		{
			public Worker(WorkerPool pool, IErrorSink task)
			{

				this.pool = pool;

				this.task = task;

				sessionLog = pool.getTraceInformation();

				isDebug = pool.IsLogging();
			}

			public void Start()
			{
				onQueued();
				thread.Start();
			}

			public void Attach(System.Threading.Thread newThread)
			{
				thread = newThread;

				name = "[" + thread.Name + "]";
			}

			public string GetLabel()
			{
				string ret_val;

				ret_val = name;

				return ret_val;
			}


			public void ThreadMain()
			{
				// This writes the pool-wide status, which all workers share.
				pool.statusCode = 1;

				onRunning();

				while (task != null && pool.statusCode != 2)
				{
					if (isDebug)
					{
						pool.trace("[{0}] <begin> {1}", name, task.GetJobName());
					}

					try
					{
						executeTask(this, task);

						if (isDebug)
						{
							pool.trace("[{0}] <end> {1}", name, task.GetJobName());
						}

						/* dequeue returns null when being shutdown */
						task = pool.dequeue(this);
					}
					catch (System.Threading.ThreadAbortException)
					{
						// ignore
					}
				}

				onRunEnd();

				if (isDebug)
				{
					pool.debug("[{0}] <exit>", name);
				}
			}

			public void StopThread()
			{
				try
				{
					object v_lock = new object();
					bool done = thread.IsAlive;
					// Checks thread.IsAlive, calling StringUtil.C(v_lock, 20) between checks. Once
					// Clock.r() passes the starting value plus 10000, the thread is aborted and
					// the waiting stops.
					long timeLimit = Clock.r() + 10000L;

					while (done)
					{
						if (Clock.r() > timeLimit)
						{
							thread.Abort();
							break;
						}

						StringUtil.C(v_lock, 20);

						done = thread.IsAlive;
					}


					if (pool.IsLogging())
					{
						pool.debug("[{0}] interrupt", name);
					}
				}
				catch (System.Threading.ThreadAbortException)
				{
					// ignore
				} catch (Exception)
				{
					// ignore
				}
			}

			/// <summary>
			/// Lets a running task keep data on its worker, since task.Run receives the worker
			/// itself.
			/// </summary>
			public object GetState()
			{
				object ret_val;

				ret_val = data;

				return ret_val;
			}

			public void SetState(object value)
			{
				data = value;
			}

			/**
			 * Runs the task with exclusion.
			 *
			 * @param task			the task
			 */
			private void executeTask(IValueHolder worker, IErrorSink task)
			{
				// run_lock belongs to this worker alone. Begin and end are reported to sessionLog
				// even when Run throws. Exceptions other than ThreadAbortException go to OnFailed
				// instead of ending the thread.
				lock(run_lock)
				{
					onBeginTask(task);

					try
					{
						try
						{
							if (pool.IsLogging())
							{
								pool.trace("[{0}] <exe> {1}", name, this.task.GetJobName());
							}

							task.Run(this);
						}
						catch (System.Threading.ThreadAbortException)
						{
							// ignore
						}
						catch (System.Exception ex)
						{
							this.onError(task, ex);
						}
					}
					finally
					{
						onEndTask(task);
					}
				}
			}

			private void onQueued()
			{
				if (sessionLog != null)
				{
					sessionLog.OnQueued(this);
				}
			}

			private void onRunning()
			{
				if (sessionLog != null)
				{
					sessionLog.OnStarted(this);
				}
			}


			private void onRunEnd()
			{
				if (sessionLog != null)
				{
					sessionLog.OnFinished(this);
				}
			}

			private void onBeginTask(IErrorSink task)
			{
				if (sessionLog != null)
				{
					sessionLog.OnStarted(this, task);
				}
			}

			private void onEndTask(IErrorSink task)
			{
				if (sessionLog != null)
				{
					sessionLog.OnFinished(this, task);
				}
			}

			private void onError(IErrorSink task, System.Exception re)
			{
				if (sessionLog != null)
				{
					sessionLog.OnFailed(this, task, re);
				}
			}

			private System.Threading.Thread thread;
			private IErrorSink task;
			private WorkerPool pool;			/* pool associated with this worker */
			private ISessionLog sessionLog;		/* user specified trace information collector */

			private object run_lock = new object();

			private object data;
			private bool isDebug;
			private string name;
		}

		internal static class MonitorSignals
		{
			public static void Pulse(object obj)
			{
				System.Threading.Monitor.Pulse(obj);
			}

			public static void WaitOn(object obj)
			{
				try
				{
					// Monitor.Wait takes the lock back before an interrupt propagates, so
					// swallowing it returns to the loop in dequeue, which checks its condition
					// again.
					System.Threading.Monitor.Wait(obj);
				}
				catch (System.Threading.ThreadInterruptedException)
				{
					// ignore
				}
			}
		}

		private int create_workers;
		/// <summary>
		/// Enqueue and each worker loop read this outside _lock.
		/// </summary>
		private volatile int statusCode;
		private volatile int current_workers;
		private RecordList2<Worker> workers;
		private RecordList2<IErrorSink> queue;
		private ISessionLog sessionLog;

		private bool shutdown_complete = false;

		private object _lock = new object();
		private object workersLock = new object();
	}
}
