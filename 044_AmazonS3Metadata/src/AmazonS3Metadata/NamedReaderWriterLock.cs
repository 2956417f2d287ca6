/*
 * A reader-writer lock built from named OS handles, so that processes opening the same name share
 * it. A writer holds the writer mutex from EnterWrite until ExitWrite. Readers take that mutex
 * only briefly on entry, so new readers queue behind a waiting or active writer. Each active
 * reader holds one semaphore slot, and a manual-reset event is set only when every slot is back.
 * If creating the handles throws, every method becomes a no-op.
 */
using System;

namespace AmazonS3Metadata {
	internal sealed class NamedReaderWriterLock {
		/// <summary>
		/// The semaphore starts full at this count; each reader takes one slot. Example: with two
		/// readers the count is MaxReaders-2.
		/// </summary>
		private static int MaxReaders = 2147483647;
		private System.Threading.Mutex writerMutex;
		private System.Threading.Mutex readerCounterMutex;
		private System.Threading.Semaphore readerSemaphore;
		private System.Threading.EventWaitHandle readersDoneEvent;
		private string name;
		private bool initialized;
		public NamedReaderWriterLock(string lockName) : base() {
			try {
				string prefix = StringUtils.Z(lockName);
				writerMutex = new System.Threading.Mutex(false, prefix + ".writerlock");
				readersDoneEvent = new System.Threading.EventWaitHandle(true, System.Threading.EventResetMode.ManualReset, prefix + ".waitreaders");
				readerCounterMutex = new System.Threading.Mutex(false, prefix + ".readercounterlock");
				readerSemaphore = new System.Threading.Semaphore(MaxReaders, MaxReaders, prefix + ".readercounter");
				name = lockName;
				initialized = true;
			} catch {
				writerMutex = null;
				readersDoneEvent = null;
				readerCounterMutex = null;
				readerSemaphore = null;
				initialized = false;
			}
		}
		/// <summary>
		/// Resets the readers-done event while holding the counter mutex, so a writer cannot see it
		/// set while this reader is counted.
		/// </summary>
		public void EnterRead(int timeout) {
			if (initialized) {
				WaitOrThrow(writerMutex, timeout);
				try {
					WaitOrThrow(readerCounterMutex, -1);
					try {
						WaitOrThrow(readerSemaphore, timeout);
						readersDoneEvent.Reset();
					} finally {
						readerCounterMutex.ReleaseMutex();
					}
				} finally {
					writerMutex.ReleaseMutex();
				}
			}
		}
		public void ExitRead() {
			if (initialized) {
				WaitOrThrow(readerCounterMutex, -1);
				try {
					// Release returns the count before releasing. Example: the last reader gets
					// MaxReaders-1, meaning the count is now full again and no readers remain, so
					// writers may proceed.
					int previousCount = readerSemaphore.Release();
					if (previousCount == (MaxReaders - 1)) {
						readersDoneEvent.Set();
					}
				} finally {
					readerCounterMutex.ReleaseMutex();
				}
			}
		}
		/// <summary>
		/// On success the writer mutex stays held until ExitWrite; if waiting for readers times
		/// out, the mutex is released before rethrowing. Mutex ownership is per thread, so
		/// ExitWrite must run on the entering thread.
		/// </summary>
		public void EnterWrite(int timeout) {
			if (initialized) {
				WaitOrThrow(writerMutex, timeout);
				try {
					WaitOrThrow(readersDoneEvent, timeout);
				} catch {
					writerMutex.ReleaseMutex();
					throw;
				}
			}
		}
		public void ExitWrite() {
			if (initialized) {
				writerMutex.ReleaseMutex();
			}
		}
		/// <summary>
		/// A timeout of -1 waits forever; any expired wait throws ApplicationException.
		/// </summary>
		private static void WaitOrThrow(System.Threading.WaitHandle handle, int timeout) {
			if (!handle.WaitOne(timeout)) {
				throw new System.ApplicationException("This operation returned because the timeout period expired.");
			}
		}
	}
}
