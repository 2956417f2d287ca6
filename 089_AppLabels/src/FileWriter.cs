/*
 * Opens a file for writing, truncating it unless appending, and reports any failure to open as an
 * IOException.
 */
using System;
using System.IO;

namespace App.Labels {
  internal sealed class FileWriter : FileStreamBase {
    internal FileWriter(string path) : this(path, false) {
    }
    internal FileWriter(string path, bool append) : this(path, append, FileShare.None) {
    }
    internal FileWriter(string path, bool append, FileShare share) {
      try {
        Stream = FileStreamOpener.Open(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
      }
      catch (Exception ex) {
        // Any exception type becomes an IOException with the same message, keeping the original as
        // InnerException.
        throw new IOException(ex.Message, ex);
      }
    }
  }
}
