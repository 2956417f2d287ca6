/*
 * Passes RowPage objects between a writer and a reader through a queue bounded by capacity. Put
 * waits while capacity pages are queued, logging one suspend line when it first waits and one
 * resume line when space returns, then enqueues under syncRoot. Take polls TryDequeue until a page
 * arrives. Every wait is a Monitor.Wait with a 20 ms timeout, after which the check repeats.
 */
using System;
using System.Collections;
using System.Collections.Generic;
namespace owo220a
{
internal class RowPageQueue : FB
{
	private System.Collections.Queue pages;
	private int capacity;
	private object syncRoot;
	private dG logger;
	private RowPagePool pool;
	public RowPageQueue(int capacity, dG logger)
	{
		this.capacity = capacity;
		syncRoot = new object();
		pages = new System.Collections.Queue(capacity);
		this.logger = logger;
		pool = new RowPagePool();
	}
	public RowPagePool Pool()
	{
		RowPagePool result;
		result = pool;
		return result;
	}
	public void Put(RowPage page)
	{
		this.WaitForSpace();
		bool entered = false;
		object lockObject = default;
		try
		{
			System.Threading.Monitor.Enter(lockObject = syncRoot, ref entered);
			Enqueue(page);
		}
		finally
		{
			if (entered)
			{
				System.Threading.Monitor.Exit(lockObject);
			}
		}
	}
	public RowPage Take()
	{
		object lockObject = default;
		RowPage page;
		bool empty;
		while (true)
		{
			page = TryDequeue();
			empty = page == null;
			if (!empty)
			{
				return page;
			}
			bool entered = false;
			try
			{
				System.Threading.Monitor.Enter(lockObject = syncRoot, ref entered);
				// Monitor.Wait releases syncRoot for up to 20 ms, which lets Put and TryDequeue
				// run meanwhile.
				this.Wait(syncRoot, 20);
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
	public void Pf()
	{
	}
	private void WaitForSpace()
	{
		object lockObject = default;
		bool suspended = false;
		VCR message = new VCR();
		bool full;
		while (true)
		{
			// For example, with a capacity of 4 and 4 pages queued, Put waits; once Take leaves 3,
			// it returns, logging resume only if it waited.
			full = pages.Count >= this.capacity;
			if (!full)
			{
				if (suspended)
				{
					message.I(0);
					message.AT("[Download resume] ").AT(pages.Count).AT("/").AT(this.capacity).AT("(pages)");
					logger.mZ(message.ToString(), 5);
				}
				return;
			}
			bool entered = false;
			try
			{
				System.Threading.Monitor.Enter(lockObject = syncRoot, ref entered);
				this.Wait(syncRoot, 20);
			}
			finally
			{
				if (entered)
				{
					System.Threading.Monitor.Exit(lockObject);
				}
			}
			if (!suspended)
			{
				message.I(0);
				message.AT("[Download suspend] ").AT(pages.Count).AT("/").AT(this.capacity).AT("(pages)");
				logger.mZ(message.ToString(), 5);
			}
			// Set after the first wait so that the suspend line is logged once per Put.
			suspended = true;
		}
	}
	private void Enqueue(RowPage page)
	{
		pages.Enqueue((object)page);
	}
	private RowPage TryDequeue()
	{
		RowPage page;
		object lockObject = default;
		bool entered = false;
		try
		{
			System.Threading.Monitor.Enter(lockObject = syncRoot, ref entered);
			bool available;
			available = !(pages.Count == 0);
			if (!available)
			{
				return null;
			}
			else
			{
				page = (RowPage)pages.Dequeue();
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
	private void Wait(object lockObject, int milliseconds)
	{
		System.Threading.Monitor.Wait(lockObject, milliseconds);
	}
}
}
