/*
 * Builds a file writer whose shorter constructors default to overwriting with no sharing; the full
 * constructor passes the path to FileStreamOpener.c.
 */
using Labels;
using System;
using System.IO;

namespace Labels {
  internal sealed class FileWriter : WriterBase {
    internal FileWriter(string path) : this(path, false) {
    }

    internal FileWriter(string path, bool append) : this(path, append, System.IO.FileShare.None) {
    }

    internal FileWriter(string path, bool append, System.IO.FileShare share) {
      try {
        // When append is false, FileMode.Create is used, which replaces any existing file.
        this.I = FileStreamOpener.c(path, append ? System.IO.FileMode.Append : System.IO.FileMode.Create, System.IO.FileAccess.Write, share);
      } catch (System.Exception ex) {
        // Any failure is rethrown as an IOException, with the original kept as the inner
        // exception.
        throw new System.IO.IOException(ex.Message, ex);
      }
    }
  }
}
