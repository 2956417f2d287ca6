/*
 * Opens the target file for writing through FileOpener, in Append or Create mode, and keeps the
 * resulting stream as OutputStream.
 */
using System;
using System.IO;

namespace dds150K {
  internal sealed class FileOutputWriter : OutputWriterBase {
    internal FileOutputWriter(string path) : this(path, false) {
    }
    internal FileOutputWriter(string path, bool append) : this(path, append, FileShare.None) {
    }
    internal FileOutputWriter(string path, bool append, FileShare share) {
      try {
        OutputStream = FileOpener.Open(path, (append ? FileMode.Append : FileMode.Create), FileAccess.Write, share);
      } catch (Exception exception) {
        // Any failure while opening is rethrown as an IOException with the same message, keeping
        // the original exception as InnerException.
        throw new IOException(exception.Message, exception);
      }
    }
  }
}
