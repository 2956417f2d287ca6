/*
 * Builds a reader/writer lock from named OS wait handles, so instances created with the same name
 * share one lock. A writer mutex gates entry for both readers and writers. A counting semaphore,
 * guarded by its own mutex, tracks active readers, and a manual-reset event is set when the last
 * reader leaves. Writers hold the writer mutex and wait on that event. If any handle cannot be
 * created, the instance stays uninitialized and every acquire and release returns without doing
 * anything.
 */
namespace QueryEngine
{
    using System;
    using System.ComponentModel;
    using System.Threading;

    [DesignTimeVisible(false), EditorBrowsable(EditorBrowsableState.Never)]
    internal sealed class NamedReaderWriterLock
    {
        private Mutex writerLock;
        private Mutex readerCounterLock;
        private Semaphore readerCounter;
        private EventWaitHandle readersDone;
        private string name;
        private bool initialized;
        /// <summary>
        /// Both the initial and the maximum count of the reader semaphore; each reader takes one
        /// slot, so a count of MaxReaders - 1 just before a release means that release is by the
        /// last reader.
        /// </summary>
        private static int MaxReaders = 0x7fffffff;

        public NamedReaderWriterLock(string name)
        {
            try
            {
                string str = StringUtil.GetSafeName(name);
                this.writerLock = new Mutex(false, str + ".writerlock");
                // Starts signalled because no readers exist yet.
                this.readersDone = new EventWaitHandle(true, EventResetMode.ManualReset, str + ".waitreaders");
                this.readerCounterLock = new Mutex(false, str + ".readercounterlock");
                // Handle names come from the sanitized name plus fixed suffixes; the unsanitized
                // name is what is stored in the field.
                this.readerCounter = new Semaphore(MaxReaders, MaxReaders, str + ".readercounter");
                this.name = name;
                this.initialized = true;
            }
            catch
            {
                // On any failure every handle is dropped and the lock becomes inactive instead of
                // throwing.
                this.writerLock = null;
                this.readersDone = null;
                this.readerCounterLock = null;
                this.readerCounter = null;
                this.initialized = false;
            }
        }

        public void AcquireRead(int timeout)
        {
            bool flag = !this.initialized;
            if (!flag)
            {
                // A reader briefly takes the writer mutex, so it waits while a writer holds it,
                // and it releases the mutex once counted, so readers do not hold each other up.
                Wait(this.writerLock, timeout);
                try
                {
                    Wait(this.readerCounterLock, -1);
                    try
                    {
                        Wait(this.readerCounter, timeout);
                        // Marks that a reader is active, which makes AcquireWrite's wait on
                        // readersDone block.
                        this.readersDone.Reset();
                    }
                    finally
                    {
                        this.readerCounterLock.ReleaseMutex();
                    }
                }
                finally
                {
                    this.writerLock.ReleaseMutex();
                }
            }
        }

        public void ReleaseRead()
        {
            bool flag = !this.initialized;
            if (!flag)
            {
                Wait(this.readerCounterLock, -1);
                try
                {
                    // Release returns the count from before the release; with one reader active
                    // that count is MaxReaders - 1, so this reader was the last and the event is
                    // set for waiting writers.
                    int num = this.readerCounter.Release();
                    flag = num != (MaxReaders - 1);
                    if (!flag)
                    {
                        this.readersDone.Set();
                    }
                }
                finally
                {
                    this.readerCounterLock.ReleaseMutex();
                }
            }
        }

        public void AcquireWrite(int timeout)
        {
            bool flag = !this.initialized;
            if (!flag)
            {
                // The writer keeps this mutex until ReleaseWrite, so new readers block in
                // AcquireRead while the writer waits for the current readers to finish.
                Wait(this.writerLock, timeout);
                try
                {
                    Wait(this.readersDone, timeout);
                }
                catch
                {
                    // If the wait for readers times out, the writer mutex is released before
                    // rethrowing so that it is not left held.
                    this.writerLock.ReleaseMutex();
                    throw;
                }
            }
        }

        public void ReleaseWrite()
        {
            bool flag = !this.initialized;
            if (!flag)
            {
                this.writerLock.ReleaseMutex();
            }
        }

        private static void Wait(WaitHandle handle, int timeout)
        {
            // A timeout of -1 waits without limit; any expired wait is raised as an
            // ApplicationException.
            bool flag = !handle.WaitOne(timeout);
            if (flag)
            {
                throw new ApplicationException("This operation returned because the timeout period expired.");
            }
        }
    }
}
