using System.Collections;

namespace SalesforceConnector
{
	// A thread-safe queue of result keys that can be cancelled.
	internal sealed class ResultQueue
	{
		private volatile bool cancelled;
		private readonly object syncRoot = new object();
		private Queue items = new Queue();

		public void Cancel()
		{
			cancelled = true;
		}

		public bool IsCancelled()
		{
			return cancelled;
		}

		public void Enqueue(string item)
		{
			lock (syncRoot)
			{
				items.Enqueue(item);
			}
		}

		// Waits up to the given number of milliseconds for an item; returns null if none arrived.
		public string Dequeue(long timeoutMs)
		{
			long endTime = Clock.m() + timeoutMs;
			lock (syncRoot)
			{
				while (Clock.m() <= endTime && Count() == 0)
				{
					try
					{
						DataUtils.r(syncRoot, 50, true);
					}
					catch (SoapFaultException)
					{
					}
				}

				if (Count() == 0)
				{
					return null;
				}
				return (string)items.Dequeue();
			}
		}

		public int Count()
		{
			return items.Count;
		}
	}
}
