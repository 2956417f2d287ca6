/*
 * Wraps a System.Threading.ReaderWriterLock, giving each instance its own lock object, created
 * when the wrapper is constructed.
 */
namespace cos160A
{
    /// <summary>
    /// 主に、System.Threading.ReaderWriterLockの単純なラッパークラスとして提供
    /// </summary>
    internal class LockWrapper
    {
        private System.Threading.ReaderWriterLock rwLock = new System.Threading.ReaderWriterLock();

        public LockWrapper()
        {
            rwLock = new System.Threading.ReaderWriterLock();
        }
    }
}
