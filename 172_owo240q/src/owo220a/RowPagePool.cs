/*
 * Keeps released RowPage objects in a FIFO queue for reuse. Acquire takes the oldest free page
 * under syncRoot and resets it to the requested index and capacity, or creates a new page when
 * none are free. Release clears the page before locking and queuing it. The pool has no size
 * limit, and a released page must not be used again by its caller.
 */
using System.Collections;
using System.Collections.Generic;
namespace owo220a
{
internal class RowPagePool
{
	private System.Collections.Queue freePages;
	private object syncRoot = new object();
	public RowPagePool()
	{
		this.freePages = new System.Collections.Queue();
	}
	public RowPage Acquire(int pageIndex, int capacity)
	{
		RowPage page;
		object lockObject = default;
		bool entered = false;
		try
		{
			System.Threading.Monitor.Enter(lockObject = this.syncRoot, ref entered);
			bool available;
			available = !(this.freePages.Count == 0);
			if (!available)
			{
				return new RowPage(pageIndex, capacity);
			}
			else
			{
				page = (RowPage)this.freePages.Dequeue();
				page.Reset(pageIndex, capacity);
				return page;
			}
		}
		finally
		{
			if (entered)
			{
				System.Threading.Monitor.Exit(lockObject);
			}
		}
	}
	public void Release(RowPage page)
	{
		page.Clear();
		bool entered = false;
		object lockObject = default;
		try
		{
			System.Threading.Monitor.Enter(lockObject = this.syncRoot, ref entered);
			this.freePages.Enqueue((object)page);
		}
		finally
		{
			if (entered)
			{
				System.Threading.Monitor.Exit(lockObject);
			}
		}
	}
}
}
