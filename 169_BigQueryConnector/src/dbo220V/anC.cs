/*
 * Passes two reusable row pages between one writer thread and one reader thread, so that each can
 * work on one page while the other holds the second. The writer calls w to get an empty page,
 * fills it, then calls k to publish it. The reader calls r to take the oldest published page and
 * calls M once it is done with it. All four calls share filledCount, pageFilled and both indices
 * under the sync monitor, and a wait throws an lj once timeoutMillis is exceeded.
 */
using System.Data.Common;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Threading;

namespace dbo220V
{
	internal class anC : MU
	{
		public anC(int capacity, int timeoutSeconds)
		{
			firstPage = new wia<kow>(capacity);
			secondPage = new wia<kow>(capacity);
			filledCount = 0;
			sync = new object();
			// A value of -1 or 0 disables the timeout, because the waits only check it when
			// timeoutMillis > 0; a value of 30 becomes 30000.
			bool flag = timeoutSeconds == -1;
			int timeout;
			if (flag)
			{
				timeout = -1;
			}
			else
			{
				timeout = timeoutSeconds * 1000;
			}
			timeoutMillis = timeout;
		}

		public wia<kow> w(int capacity)
		{
			object lockObject = null;
			long waited = 0L;
			bool lockTaken = false;
			wia<kow> result;
			try
			{
				object current = sync;
				lockObject = current;
				Monitor.Enter(current, ref lockTaken);
				// Both pages are published, so the writer must wait for M. Monitor.Wait releases
				// sync while it waits, and the 20 cap rechecks the loop even if a Pulse woke
				// another waiter.
				while (filledCount == 2)
				{
					long before = kpn.x();
					this.WaitForSignal(20);
					long after = kpn.x();
					waited += after - before;
					bool inTime;
					if (timeoutMillis > 0)
					{
						inTime = waited <= (long)timeoutMillis;
					}
					else
					{
						inTime = true;
					}
					if (!inTime)
					{
						throw new lj("BigQuery", "Timed out waiting for reader to consume page");
					}
				}
				wia<kow> page;
				// Page 0 is refilled whenever the reader has released it; otherwise page 1 is
				// used.
				if (!pageFilled[0])
				{
					writeIndex = 0;
					page = firstPage;
				}
				else
				{
					writeIndex = 1;
					page = secondPage;
				}
				page.Clear();
				page.x(capacity);
				result = page;
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(lockObject);
				}
			}
			return result;
		}

		public void k()
		{
			bool flag = false;
			object o = null;
			try
			{
				Monitor.Enter(o = sync, ref flag);
				pageFilled[writeIndex] = true;
				filledCount++;
				this.Signal();
			}
			finally
			{
				bool flag2 = flag;
				if (flag2)
				{
					Monitor.Exit(o);
				}
			}
		}

		public wia<kow> r()
		{
			object lockObject = null;
			long waited = 0L;
			bool lockTaken = false;
			wia<kow> result;
			try
			{
				object current = sync;
				lockObject = current;
				Monitor.Enter(current, ref lockTaken);
				while (filledCount == 0)
				{
					long before = kpn.x();
					this.WaitForSignal(20);
					long after = kpn.x();
					waited += after - before;
					bool inTime;
					if (timeoutMillis > 0)
					{
						inTime = waited <= (long)timeoutMillis;
					}
					else
					{
						inTime = true;
					}
					if (!inTime)
					{
						throw new lj("BigQuery", "Timed out waiting for writer to produce page");
					}
				}
				// When both pages are published, the one not written last is older: writeIndex 1
				// means page 0 came first, so the reader keeps the order in which pages were
				// published.
				if (pageFilled[0] && (!pageFilled[1] || writeIndex == 1))
				{
					readIndex = 0;
					result = firstPage;
				}
				else
				{
					readIndex = 1;
					result = secondPage;
				}
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(lockObject);
				}
			}
			return result;
		}

		public void M()
		{
			bool flag = false;
			object o = null;
			try
			{
				Monitor.Enter(o = sync, ref flag);
				pageFilled[readIndex] = false;
				filledCount--;
				this.Signal();
			}
			finally
			{
				bool flag2 = flag;
				if (flag2)
				{
					Monitor.Exit(o);
				}
			}
		}

		public void uQ()
		{
		}

		private void WaitForSignal(int millis)
		{
			Monitor.Wait(sync, millis);
		}

		private void Signal()
		{
			Monitor.Pulse(sync);
		}

		public koC A;

		private wia<kow> firstPage;

		private wia<kow> secondPage;

		private int filledCount;

		private int readIndex;

		private int writeIndex;

		private object sync;

		private int timeoutMillis;

		private bool[] pageFilled = new bool[2];
	}
}
