/*
 * Owns one ReaderWriterLock per instance, assigned when the instance is constructed.
 */
using System.Threading;

namespace App.Identity
{
    internal class LockHolder
    {
        private ReaderWriterLock lockObject = new ReaderWriterLock();

        public LockHolder()
        {
            this.lockObject = new ReaderWriterLock();
        }
    }
}
