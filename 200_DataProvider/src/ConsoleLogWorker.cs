/*
 * Writes each queued entry's text to standard output under the lock shared by all workers,
 * skipping null text; opening and closing the target need no work.
 */
using System;

namespace DataProvider
{
	internal sealed class ConsoleLogWorker : LogWorker
	{
		public ConsoleLogWorker(string sourceName, string targetPath, TypeMappingList queue) : base(sourceName, targetPath, queue)
		{
		}

		protected internal override void WriteEntry(int level, string message, bool isLast)
		{
			lock (LogWorker.SyncRoot)
			{
				if (message != null)
				{
					Console.WriteLine(message);
				}
			}
		}

		protected internal override void CloseTarget()
		{
		}

		protected internal override void OpenTarget()
		{
		}
	}
}
