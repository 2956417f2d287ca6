/*
 * Holds a private reader-writer lock; the constructor swaps the instance made by the field
 * initializer for a fresh one.
 */
namespace YouTubeAnalytics {
   using System.Threading;
   internal class ReaderWriterLockHolder {
      private ReaderWriterLock readerWriterLock = new System.Threading.ReaderWriterLock();
      public ReaderWriterLockHolder() {
         this.readerWriterLock = new System.Threading.ReaderWriterLock();
      }
   }
}
