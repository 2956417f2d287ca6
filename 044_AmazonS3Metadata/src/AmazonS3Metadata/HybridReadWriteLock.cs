/*
 * Puts one of three reader-writer locks behind a single enter/exit API: a cross-process named lock
 * when mode is 1, otherwise a recursive ReaderWriterLockSlim, falling back to the older
 * ReaderWriterLock if creating the slim lock throws. Each Enter and Exit method checks the mode
 * and then the slim lock in the same order, so a given instance always uses the same underlying
 * lock, and each Enter needs a matching Exit on that instance.
 */
namespace AmazonS3Metadata {
	internal class HybridReadWriteLock {
		private int lockMode;
		private NamedReaderWriterLock namedLock;
		private System.Threading.ReaderWriterLock legacyLock;
		private System.Threading.ReaderWriterLockSlim slimLock;
		/// <summary>
		/// Mode 0 with no name, so the in-process slim lock is used.
		/// </summary>
		public HybridReadWriteLock() : this(0, null) {
		}
		public HybridReadWriteLock(int mode, string name) : base() {
			this.lockMode = mode;
			if (lockMode == 1) {
				namedLock = new NamedReaderWriterLock(name);
			} else {
				try {
					CreateSlimLock();
				} catch {
					legacyLock = new System.Threading.ReaderWriterLock();
				}
			}
		}
		public void EnterReadWithDefaultTimeout() {
			EnterRead(1000);
		}
		/// <summary>
		/// The timeout in milliseconds goes to the named and legacy locks; the slim lock is entered
		/// without it and waits until the lock is free.
		/// </summary>
		public void EnterRead(int timeout) {
			if (lockMode == 1) {
				namedLock.EnterRead(timeout);
			} else if (slimLock != null) {
				slimLock.EnterReadLock();
			} else {
				legacyLock.AcquireReaderLock(timeout);
			}
		}
		public void ExitRead() {
			if (lockMode == 1) {
				namedLock.ExitRead();
			} else if (slimLock != null) {
				slimLock.ExitReadLock();
			} else {
				legacyLock.ReleaseReaderLock();
			}
		}
		public void EnterWriteWithDefaultTimeout() {
			EnterWrite(1000);
		}
		public void EnterWrite(int timeout) {
			if (lockMode == 1) {
				namedLock.EnterWrite(timeout);
			} else if (slimLock != null) {
				slimLock.EnterWriteLock();
			} else {
				legacyLock.AcquireWriterLock(timeout);
			}
		}
		public void ExitWrite() {
			if (lockMode == 1) {
				namedLock.ExitWrite();
			} else if (slimLock != null) {
				slimLock.ExitWriteLock();
			} else {
				legacyLock.ReleaseWriterLock();
			}
		}
		/// <summary>
		/// Always returns null; lock failures show up as exceptions from the Enter methods instead.
		/// </summary>
		public AppException LastError() {
			return null;
		}
		/// <summary>
		/// SupportsRecursion lets a thread that already holds the lock enter it again, for example
		/// take a read lock inside its own write lock, without throwing.
		/// </summary>
		private void CreateSlimLock() {
			slimLock = new System.Threading.ReaderWriterLockSlim(System.Threading.LockRecursionPolicy.SupportsRecursion);
		}
	}
}
