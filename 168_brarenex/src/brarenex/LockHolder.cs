/*
 * Wraps one ReaderWriterLock, created anew for each holder instance.
 */
using System.Threading;

namespace brarenex
{

internal class LockHolder
{
    private ReaderWriterLock readerWriterLock = new ReaderWriterLock();

    public LockHolder()
    {
        this.readerWriterLock = new ReaderWriterLock();
    }
}
}
