/*
 * Opens a file for writing via TO.y into y; the shorter constructors default to overwriting with
 * no sharing.
 */
using System;
using System.IO;

namespace CCO150Io {
  sealed class SafeFileWriter : dm {
    internal SafeFileWriter(string path) : this(path, false) {
    }
    internal SafeFileWriter(string path, bool append) : this(path, append, FileShare.None) {
    }
    internal SafeFileWriter(string path, bool append, FileShare share) {
      try {
        // Append adds after existing content; Create makes the file or truncates it.
        y = TO.y(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
      } catch (Exception ex) {
        // Callers only ever see an IOException, with the original kept as inner.
        throw new IOException(ex.Message, ex);
      }
    }
  }
}
