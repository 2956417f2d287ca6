/*
 * Wraps one ReaderWriterLock, created at construction; nothing here acquires or releases it.
 */
using Microsoft.Win32;
using System.Threading;

namespace rro150C {
    internal class SharedLock {
        ReaderWriterLock rwLock = new ReaderWriterLock();

        public SharedLock() {
            this.rwLock = new ReaderWriterLock();
        }
    }
}
