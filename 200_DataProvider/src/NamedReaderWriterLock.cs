using System;
using System.Threading;

namespace DataProvider
{
	/// <summary>
	/// <code>NamedReaderWriterLock</code> provides a reader-writer lock that is shared
	/// between processes by name. It is built on named mutexes, a named semaphore
	/// and a named event.
	/// 
	/// If the named resources cannot be created, the lock is invalid and
	/// every operation returns without doing anything.
	/// </summary>
	internal sealed class NamedReaderWriterLock
	{
		/// <summary>used for the writer's lock</summary>
		private System.Threading.Mutex writerLock;
		/// <summary>guards access to the reader counter</summary>
		private System.Threading.Mutex readerCounterLock;
		/// <summary>counts the free reader slots</summary>
		private System.Threading.Semaphore readerCounter;
		/// <summary>signalled while readers may proceed</summary>
		private System.Threading.EventWaitHandle waitReaders;
		
		/// <summary>keep track of name for this reader-writer lock</summary>
		private System.String name = null;
		
		/// <summary>
		/// set to <code>false</code> if the global resources could not be acquired.
		/// </summary>
		private bool isValid = false;
		
		/// <summary> Initializes a cross-process Reader-Writer lock object for the
		/// given lock name
		///
		/// </summary>
		/// <param name="name">is the name of the reader-writer lock, used by others
		/// to connect to the lock.
		/// </param>
		public NamedReaderWriterLock(System.String name)
		{
			// Name the global resources
			try
			{
				// Every handle name is built from this derived string plus a fixed suffix, so
				// processes share the lock only when they pass the same name.
				System.String sname = StringUtil.SS(name);
				writerLock = new System.Threading.Mutex( false, sname + ".writerlock");
				// The event starts signalled and is manual-reset, so readers can proceed until a
				// writer resets it.
				waitReaders = new System.Threading.EventWaitHandle( true , System.Threading.EventResetMode.ManualReset , sname + ".waitreaders");
				readerCounterLock = new System.Threading.Mutex (false , sname + ".readercounterlock");
				// The semaphore starts full; a free slot count of MaxCount means no slot is taken.
				readerCounter = new System.Threading.Semaphore( MaxCount , MaxCount , sname + ".readercounter" );
				this.name = name;
				isValid = true;
			}
			catch
			{
				writerLock = null;
				waitReaders = null;
				readerCounterLock = null;
				readerCounter = null;
				isValid = false;
			}
		}
		
		/// <summary> Acquires the writer lock for this reader-writer lock.</summary>
		/// <exception cref="ApplicationException">when a wait times out.
		/// </exception>
		public void  AcquireWriterLock(int timeOut)
		{
			if (!isValid)
				return ;
			
			// The writer mutex is released in the finally below before this method returns, so it
			// is held only while the reader slot is taken and the event is reset.
			WaitOne(writerLock, timeOut);
			try
			{
				// The counter mutex is waited on without a timeout, so this call can block for as
				// long as another holder keeps it.
				WaitOne(readerCounterLock, -1);
				try
				{
					// If this wait times out, the exception passes through both finally blocks, so
					// both mutexes are released and the event is not reset.
					WaitOne(readerCounter, timeOut);
					// readers now have to wait until the event is set again
					waitReaders.Reset();
				}
				finally
				{
					readerCounterLock.ReleaseMutex();
				}
			}
			finally
			{
				writerLock.ReleaseMutex();
			}
		}

	    /// <summary> Releases one slot of the reader counter and lets readers
	    /// proceed again once all slots are free.
	    /// </summary>
	    /// <exception cref="ApplicationException">when a wait times out.</exception>
		public void ReleaseReaderLock()
	    {
	    	int lastCount;

	    	if ( !isValid )
	    		return ;

	    	// wait until you get the mutex to access the full-readers-counter
	    	WaitOne(readerCounterLock, -1);
	    	try
	    	{
	    		// Release returns the count before the increment, so MaxCount - 1 means this
	    		// release made every slot free again.
	    		lastCount = readerCounter.Release();
	    		// Readers are let through again only when the last slot comes back.
	    		if ( lastCount == MaxCount - 1 )
	    		{
	    			waitReaders.Set();
	    		}
			}
	    	finally
			{
	    		readerCounterLock.ReleaseMutex();
			}
	    }
		
		/// <summary> Takes the writer mutex and waits until readers may proceed.
		/// </summary>
		/// <exception cref="ApplicationException">when a wait times out.
		/// </exception>
		public void  AcquireReaderLock(int timeOut)
		{
			if (!isValid)
				return ;
		
			WaitOne(writerLock, timeOut);
			// The writer mutex is still held when this returns; a timeout here releases it
			// before the exception is passed on.
			try
			{
				WaitOne(waitReaders, timeOut);
			}
			catch
			{
				writerLock.ReleaseMutex();
				throw;
			}
		}
		
		/// <summary> Releases the writer mutex.
		/// </summary>
		public void  ReleaseWriterLock()
		{
			if (!isValid)
				return ;
			writerLock.ReleaseMutex();
		}
		
		/// <summary>
		/// Waits on the given handle. If it is not signalled within the timeout,
		/// an ApplicationException is thrown.
		/// </summary>
		private static void  WaitOne(System.Threading.WaitHandle hObject, long timeOut)
		{
			// The long timeout is cut to int; -1 waits without limit.
			bool stat = hObject.WaitOne((int)timeOut);
		    if (!stat)
		    {
		        throw new System.ApplicationException("This operation returned because the timeout period expired.");
		    }
		}

	    /// <summary>
	    /// Maximum count of the reader counter.
	    /// </summary>
	    private static readonly int MaxCount = System.Int32.MaxValue;
    }
}
