/*
 * Reader-writer lock shared across processes through named kernel objects derived from the lock
 * name. A reader briefly holds the writer mutex while taking a semaphore slot, so a writer holding
 * that mutex stops new readers. Readers clear the manual-reset event, and the last reader to leave
 * sets it again. A writer keeps the mutex until ReleaseWriteLock after waiting for that event. If
 * any handle fails to open, each acquire and release method returns at once.
 */
using System;
using System.Threading;
namespace QueryEngine {
	using QueryEngine;
	internal sealed class CrossProcessLock {
		Mutex writerMutex;
		Mutex readerCounterMutex;
		Semaphore readerCounter;
		EventWaitHandle readersDone;
		string name;
		bool initialized;
		static int MaxReaders = int.MaxValue;
		public CrossProcessLock(string lockName) {
			try {
				string baseName = StringUtil.mm(lockName);
				writerMutex = new Mutex(false,baseName + ".writerlock");
				readersDone = new EventWaitHandle(true,EventResetMode.ManualReset,baseName + ".waitreaders");
				readerCounterMutex = new Mutex(false,baseName + ".readercounterlock");
				readerCounter = new Semaphore(MaxReaders,MaxReaders,baseName + ".readercounter");
				name = lockName;
				initialized = true;
			} catch {
				writerMutex = null;
				readersDone = null;
				readerCounterMutex = null;
				readerCounter = null;
				initialized = false;
			}
		}
		public void AcquireReadLock(int timeout) {
			bool flag = !initialized;
			if (!flag) {
				Wait(writerMutex,timeout);
				try {
					Wait(readerCounterMutex,-1);
					try {
						Wait(readerCounter,timeout);
						readersDone.Reset();
					} finally {
						readerCounterMutex.ReleaseMutex();
					}
				} finally {
					writerMutex.ReleaseMutex();
				}
			}
		}
		public void ReleaseReadLock() {
			int previous;
			bool flag = !initialized;
			if (!flag) {
				Wait(readerCounterMutex,-1);
				try {
					previous = readerCounter.Release();
					// Release returns the count before releasing. With two readers, the first
					// release returns MaxReaders - 2 and the second MaxReaders - 1, which means
					// the count is full and no reader remains.
					flag = previous==MaxReaders - 1;
					if (flag) {
						readersDone.Set();
					}
				} finally {
					readerCounterMutex.ReleaseMutex();
				}
			}
		}
		public void AcquireWriteLock(int timeout) {
			bool flag = !initialized;
			if (!flag) {
				Wait(writerMutex,timeout);
				try {
					Wait(readersDone,timeout);
				} catch {
					writerMutex.ReleaseMutex();
					throw;
				}
			}
		}
		public void ReleaseWriteLock() {
			bool flag = !initialized;
			if (!flag) {
				// A Mutex must be released on the thread that acquired it, so this must run on the
				// thread that called AcquireWriteLock.
				writerMutex.ReleaseMutex();
			}
		}
		static void Wait(WaitHandle handle,int timeout) {
			bool signaled = handle.WaitOne(timeout);
			if (!signaled) {
				throw new ApplicationException("This operation returned because the timeout period expired.");
			}
		}
	}
}
