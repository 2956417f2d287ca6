/*
 * Background loop that drains a shared message queue into a target that subclasses define. Run
 * opens the target, then repeatedly takes the queued batch under the queue lock and writes it
 * outside the lock, waiting up to 100 ms when nothing arrived. It ends after 2 seconds without
 * messages, setting idleExit so the owner can restart it, or after a stop request, and it closes
 * the target on the way out.
 */
using System;
using System.Threading;

namespace DataProvider
{
	internal abstract class LogWorker
	{
		/// <summary>
		/// One lock shared by every worker instance; subclasses hold it around target I/O.
		/// </summary>
		protected internal static object SyncRoot = new object();

		protected internal string TargetPath;
		private TypeMappingList queue;
		private bool stopRequested;
		internal bool idleExit;
		private string sourceName;

		protected internal abstract void OpenTarget();
		protected internal abstract void WriteEntry(int level, string message, bool isLast);
		protected internal abstract void CloseTarget();

		public LogWorker(string sourceName, string targetPath, TypeMappingList queue)
		{
			this.sourceName = sourceName;
			TargetPath = targetPath;
			this.queue = queue;
			stopRequested = false;
		}

		public void Run()
		{
			stopRequested = false;
			// With no target path the worker ends at once and marks itself stopped.
			if (StringUtil.IsNullOrEmpty(TargetPath))
			{
				stopRequested = true;
				return;
			}
			try
			{
				OpenTarget();
				bool stopping = false;
				long idleDeadline = CurrentMillis() + 2000L;
				while (true)
				{
					if (stopRequested)
					{
						stopping = true;
					}
					TypeMappingList batch;
					lock (queue)
					{
						// Copying and clearing under the lock lets producers keep adding entries
						// while this batch is written.
						batch = (TypeMappingList)queue.Clone();
						queue.Clear();
						if (batch.Count() == 0 && CurrentMillis() > idleDeadline)
						{
							idleExit = true;
						}
					}
					int count = batch.Count();
					if (idleExit)
					{
						break;
					}
					for (int i = 0; i < count; i++)
					{
						LogMessage entry = (LogMessage)batch.Get(i);
						// isLast marks the end of the batch so writers can flush once per batch.
						WriteEntry(entry.GetLevel(), entry.GetMessage(), i == count - 1);
					}
					lock (queue)
					{
						// stopping was captured before this batch was taken, so a stop ends the
						// loop only after one more pass writes whatever was queued up to then.
						if (stopRequested && stopping)
						{
							return;
						}
						if (count == 0)
						{
							Wait(queue, 100);
						}
						else
						{
							idleDeadline = CurrentMillis() + 2000L;
						}
					}
				}
			}
			catch (Exception)
			{
			}
			finally
			{
				try
				{
					CloseTarget();
					stopRequested = true;
				}
				catch (Exception)
				{
				}
			}
		}

		public void RequestStop()
		{
			stopRequested = true;
		}

		private static void Wait(object target, int milliseconds)
		{
			Monitor.Wait(target, milliseconds);
		}

		private static long CurrentMillis()
		{
			// Converts ticks at 10000 per millisecond; only differences are used, for the idle
			// deadline.
			return (DateTime.Now.Ticks - 621355968000000000L) / 10000L;
		}
	}
}
