/*
 * Wraps one private ReaderWriterLock per instance; nothing shown acquires, releases or exposes it.
 */
using System.Threading;

namespace Addressing
{
    internal class ResourceLock
    {
        ReaderWriterLock readerWriterLock = new ReaderWriterLock();

        public ResourceLock()
        {
            readerWriterLock = new ReaderWriterLock();
        }
    }
}
