using System.Threading;

namespace App.Records
{
    /// <summary>
    /// Holds a reader/writer lock.
    /// </summary>
    class LockHolder
    {
        /// <summary>
        /// Initializes a new instance of the LockHolder class.
        /// </summary>
        public LockHolder()
        {
            // Field initializers run before the constructor body, so this instance replaces the
            // one created at the declaration.
            this.reader = new ReaderWriterLock();
        }

        /// <summary>
        /// ReaderWriterLock instance
        /// </summary>
        private ReaderWriterLock reader = new ReaderWriterLock();
    }
}
