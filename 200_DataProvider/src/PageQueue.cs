/*
 * Pools page buffers between code that fills pages and code that reads them, and makes the filling
 * side wait while too many filled pages are queued. RJ must run first: it creates the free pool
 * and the ready queue and fixes how many rows each page holds. XL hands out a recycled or new
 * QueryPageBuffer, hk queues a filled page once there is room, hL polls for the next filled page,
 * and hN takes a read page back into the pool. The two queues are guarded by separate locks,
 * freeLock and readyLock, and p sets a flag that ends waiting in hL.
 */
using System;
using System.Collections;
using System.Threading;

namespace DataProvider
{
	internal class PageQueue : ITransactionScope
	{
		private Queue freePages;

		private Queue readyPages;

		private readonly int maxPages;

		private readonly ConnectionContext connection;

		private int rowsPerPage;

		private string[] columnNames;

		private readonly object freeLock = new object();

		private readonly object readyLock = new object();

		private bool finished = false;

		public PageQueue(int capacity, ConnectionContext connection)
		{
			// A capacity of zero or less falls back to 500 ready pages.
			maxPages = ((capacity <= 0) ? 500 : capacity);
			this.connection = connection;
		}

		public void RJ(int cellCount, string[] columns)
		{
			// Each call starts a new free pool, and pages handed out before keep the row count
			// they were built with.
			freePages = new Queue();
			columnNames = columns;
			bool flag = columns.Length > 0;
			if (flag)
			{
				// Integer division. For example, 1000 cells over 3 columns gives 333 rows per
				// page, and with no columns a page holds zero rows.
				rowsPerPage = cellCount / columns.Length;
			}
			else
			{
				rowsPerPage = 0;
			}
			readyPages = new Queue(maxPages);
		}

		public void p()
		{
			finished = true;
		}

		public bSU XL()
		{
			bSU page;
			lock (freeLock)
			{
				if (freePages.Count == 0)
				{
					// A new buffer is built only when the pool is empty, using the current column
					// names and rows per page.
					page = new QueryPageBuffer(this, columnNames, rowsPerPage);
				}
				else
				{
					page = (bSU)freePages.Dequeue();
					// A reused page is emptied before it is handed out again.
					page.Xt();
				}
			}
			return page;
		}

		public void hk(bSU page)
		{
			WaitForCapacity();
			lock (readyLock)
			{
				EnqueueReady(page);
			}
		}

		public bSC hL(int timeout)
		{
			// A negative timeout waits without limit, zero returns after one attempt, and a
			// positive value stops once Clock.r() passes this deadline.
			long deadline = Clock.r() + (long)timeout;
			while (true)
			{
				bSC page = this.TakeReadyPage();
				// Once p has set finished, the first empty take returns null at once instead of
				// waiting.
				if (page != null || finished)
				{
					return page;
				}
				if (timeout == 0)
				{
					return null;
				}
				if (timeout > 0 && Clock.r() > deadline)
				{
					return null;
				}
				lock (readyLock)
				{
					this.WaitOn(readyLock, 20);
				}
			}
		}

		public bool XN()
		{
			bool result;
			lock (readyLock)
			{
				// Before RJ has run there is no ready queue, so no pages are reported as waiting.
				if (readyPages == null)
				{
					result = false;
				}
				else
				{
					result = (readyPages.Count > 0);
				}
			}
			return result;
		}

		public void hN(bSU page)
		{
			lock (freeLock)
			{
				freePages.Enqueue(page);
			}
		}

		public void XO()
		{
			// Each queue is cleared under its own lock, and a queue that was never created is
			// skipped.
			lock (freeLock)
			{
				bool flag = freePages != null;
				if (flag)
				{
					freePages.Clear();
				}
			}
			lock (readyLock)
			{
				bool flag = readyPages != null;
				if (flag)
				{
					readyPages.Clear();
				}
			}
		}

		private bSC TakeReadyPage()
		{
			bSC result;
			lock (readyLock)
			{
				if (readyPages.Count == 0)
				{
					result = null;
				}
				else
				{
					result = (bSC)readyPages.Dequeue();
				}
			}
			return result;
		}

		private void EnqueueReady(bSU page)
		{
			readyPages.Enqueue(page);
		}

		private void WaitForCapacity()
		{
			bool suspended = false;
			SqlBuilder builder = new SqlBuilder();
			while (true)
			{
				// Returns as soon as fewer than maxPages pages wait; the resume message is logged
				// only if the loop had to wait.
				if (readyPages.Count < maxPages)
				{
					if (suspended)
					{
						builder.W(0);
						builder.NM("[Download resume] ").NM((object)readyPages.Count).NM("/").NM((object)maxPages)
							.NM("(pages)");
						connection.GetEventLog().a(5, LogEntry.ExecPageLog, builder.ToString(), new object[0]);
					}
					return;
				}
				lock (readyLock)
				{
					this.WaitOn(readyLock, 20);
				}
				// The suspend message is logged once, on the first pass that found the queue full.
				if (!suspended)
				{
					builder.W(0);
					builder.NM("[Download suspend] ").NM((object)readyPages.Count).NM("/").NM((object)maxPages)
						.NM("(pages)");
					connection.GetEventLog().a(5, LogEntry.ExecPageLog, builder.ToString(), new object[0]);
				}
				suspended = true;
			}
		}

		private void WaitOn(object target, int milliseconds)
		{
			Monitor.Wait(target, milliseconds);
		}
	}
}
