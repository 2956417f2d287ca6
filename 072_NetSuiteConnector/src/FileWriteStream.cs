/*
 * Opens a file for writing, creating or overwriting it unless append is set, and stores the open
 * stream in the inherited stream field.
 */
using System;
using System.IO;

namespace NetSuiteConnector {

  internal sealed class FileWriteStream : FileStreamBase {

    internal FileWriteStream(String path) : this(path, false) {
    }

    /// <summary>
    /// Without an explicit share mode, the file is opened with FileShare.None.
    /// </summary>
    internal FileWriteStream(String path, Boolean append) : this(path, append, FileShare.None) {
    }

    internal FileWriteStream(String path, Boolean append, FileShare share) {
      // Any failure while opening is rethrown as an IOException that keeps the original message
      // and inner exception.
      try{ stream = FileOpener.Open(path, (append ? FileMode.Append : FileMode.Create), FileAccess.Write, share); }
      catch(Exception e){ throw new IOException(e.Message, e); }
    }

  }

}
