/*
 * Puts one read/write lock interface over three implementations chosen at construction. Mode 1
 * uses a CrossProcessLock under the given name. Any other mode uses a recursive
 * ReaderWriterLockSlim, falling back to ReaderWriterLock if creating it throws. Each Enter or
 * Acquire must be matched by the corresponding Exit on the same wrapper, and EnterRead and
 * EnterWrite pass a 1000 ms timeout.
 */
using System.Threading;
namespace QueryEngine {
	using QueryEngine;
	internal class LockWrapper {
		int mode;
		CrossProcessLock crossProcessLock;
		ReaderWriterLock readerWriterLock;
		ReaderWriterLockSlim slimLock;
		public LockWrapper(): this(0,null) {
		}
		public LockWrapper(int lockMode,string name) {
			mode = lockMode;
			bool flag = !(mode==1);
			if (!flag) {
				crossProcessLock = new CrossProcessLock(name);
			} else {
				try {
					CreateSlimLock();
				} catch {
					readerWriterLock = new ReaderWriterLock();
				}

			}
		}
		public void EnterRead() {
			AcquireRead(1000);
		}
		public void AcquireRead(int timeout) {
			bool flag = !(mode==1);
			if (!flag) {
				crossProcessLock.AcquireReadLock(timeout);
			} else {
				flag = slimLock==null;
				if (!flag) {
					// The slim lock is entered without a timeout, so the timeout argument only
					// affects the cross-process and ReaderWriterLock paths.
					slimLock.EnterReadLock();
				} else {
					readerWriterLock.AcquireReaderLock(timeout);
				}
			}
		}
		public void ExitRead() {
			bool flag = !(mode==1);
			if (!flag) {
				crossProcessLock.ReleaseReadLock();
			} else {
				flag = slimLock==null;
				if (!flag) {
					slimLock.ExitReadLock();
				} else {
					readerWriterLock.ReleaseReaderLock();
				}
			}
		}
		public void EnterWrite() {
			AcquireWrite(1000);
		}
		public void AcquireWrite(int timeout) {
			bool flag = !(mode==1);
			if (!flag) {
				crossProcessLock.AcquireWriteLock(timeout);
			} else {
				flag = slimLock==null;
				if (!flag) {
					slimLock.EnterWriteLock();
				} else {
					readerWriterLock.AcquireWriterLock(timeout);
				}
			}
		}
		public void ExitWrite() {
			bool flag = !(mode==1);
			if (!flag) {
				crossProcessLock.ReleaseWriteLock();
			} else {
				flag = slimLock==null;
				if (!flag) {
					slimLock.ExitWriteLock();
				} else {
					readerWriterLock.ReleaseWriterLock();
				}
			}
		}
		public CdcException GetLastError() {
			// Always returns null.
			CdcException error = null;
			return error;
		}
		void CreateSlimLock() {
			// SupportsRecursion lets a thread that already holds the lock enter it again, as long
			// as each entry is matched by an exit.
			slimLock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);
		}
	}
}
