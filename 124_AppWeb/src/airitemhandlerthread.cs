namespace App.Web{internal class LockHolder{private System.Threading.ReaderWriterLock readerWriterLock=new
 System.Threading.ReaderWriterLock();public LockHolder(){readerWriterLock=new System.Threading.ReaderWriterLock();}}}
