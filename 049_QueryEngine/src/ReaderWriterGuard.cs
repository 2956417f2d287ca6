/*
 * Offers one acquire/release interface over three lock kinds chosen at construction. Mode 1 uses a
 * NamedReaderWriterLock keyed by the given name. Any other mode tries a recursive
 * ReaderWriterLockSlim and falls back to a ReaderWriterLock if creating it throws. Each method
 * checks the mode and then which in-process lock exists, so a lock must be released through the
 * same instance that took it.
 */
namespace QueryEngine
{
    using System.Threading;

    internal class ReaderWriterGuard
    {
        private int mode;
        private NamedReaderWriterLock namedLock;
        private ReaderWriterLock rwLock;
        private ReaderWriterLockSlim slimLock;

        /// <summary>
        /// Mode 0 with no name gives an in-process lock.
        /// </summary>
        public ReaderWriterGuard() : this(0, null)
        {
        }

        public ReaderWriterGuard(int mode, string name)
        {
            this.mode = mode;
            bool flag = this.mode == 1;
            if (!flag)
            {
                try
                {
                    // The returns skip the named-lock creation below, which runs only in mode 1.
                    this.CreateSlimLock();
                    return;
                }
                catch
                {
                    this.rwLock = new ReaderWriterLock();
                    return;
                }
            }
            this.namedLock = new NamedReaderWriterLock(name);
        }

        public void AcquireRead()
        {
            // The parameterless overloads wait at most 1000 ms.
            this.AcquireRead(0x3e8);
        }

        public void AcquireRead(int timeout)
        {
            bool flag = this.mode == 1;
            if (!flag)
            {
                bool flag2 = this.slimLock != null;
                if (flag2)
                {
                    // The slim lock path ignores the timeout and waits until it enters; only the
                    // ReaderWriterLock and named-lock paths use the timeout.
                    this.slimLock.EnterReadLock();
                }
                else
                {
                    this.rwLock.AcquireReaderLock(timeout);
                }
            }
            else
            {
                this.namedLock.AcquireRead(timeout);
            }
        }

        public void ReleaseRead()
        {
            bool flag = this.mode == 1;
            if (!flag)
            {
                bool flag2 = this.slimLock != null;
                if (flag2)
                {
                    this.slimLock.ExitReadLock();
                }
                else
                {
                    this.rwLock.ReleaseReaderLock();
                }
            }
            else
            {
                this.namedLock.ReleaseRead();
            }
        }

        public void AcquireWrite()
        {
            this.AcquireWrite(0x3e8);
        }

        public void AcquireWrite(int timeout)
        {
            bool flag = this.mode == 1;
            if (!flag)
            {
                bool flag2 = this.slimLock != null;
                if (flag2)
                {
                    this.slimLock.EnterWriteLock();
                }
                else
                {
                    this.rwLock.AcquireWriterLock(timeout);
                }
            }
            else
            {
                this.namedLock.AcquireWrite(timeout);
            }
        }

        public void ReleaseWrite()
        {
            bool flag = this.mode == 1;
            if (!flag)
            {
                bool flag2 = this.slimLock != null;
                if (flag2)
                {
                    this.slimLock.ExitWriteLock();
                }
                else
                {
                    this.rwLock.ReleaseWriterLock();
                }
            }
            else
            {
                this.namedLock.ReleaseWrite();
            }
        }

        public SinkException GetError()
        {
            SinkException error = null;
            return error;
        }

        private void CreateSlimLock()
        {
            // SupportsRecursion lets a thread enter a lock it already holds again, as long as each
            // enter is matched by an exit.
            this.slimLock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);
        }
    }
}
