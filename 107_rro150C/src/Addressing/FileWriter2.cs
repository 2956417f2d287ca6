/*
 * Opens a path for writing, truncating or appending, and rethrows any failure as an IOException
 * that wraps the original exception.
 */
using System;
using System.IO;

namespace Addressing {
  sealed class FileWriter2 : StreamWrapper {
    internal FileWriter2(string path) : this(path, false) { }

    internal FileWriter2(string path, bool append) : this(path, append, FileShare.None) { }

    internal FileWriter2(string path, bool append, FileShare share) {
      try {
        // False selects FileMode.Create, which truncates an existing file; true keeps its contents
        // and writes at the end.
        afj = FileOpener.o(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
      } catch (Exception e) {
        throw new IOException(e.Message, e);
      }
    }
  }
}
