/*
 * Opens a write stream on a file path for WriterBase, appending or creating anew; the shorter
 * constructors default to overwriting with no sharing.
 */
using System;
using System.Data.Common;
using System.Data.Odbc;
using System.IO;

namespace AccessDataProvider {
  internal sealed class FileWriter : WriterBase {
    internal FileWriter(string path)
      : this(path, false) {
    }

    internal FileWriter(string path, bool append)
      : this(path, append, FileShare.None) {
    }

    internal FileWriter(string path, bool append, FileShare shareMode) {
      try {
        stream = DatabaseFilePath.OpenStream(path, append
            ? FileMode.Append
            : FileMode.Create,
          FileAccess.Write, shareMode);
      } catch (Exception ex) {
        // Any failure to open surfaces as an IOException that keeps the original message and inner
        // exception.
        throw new IOException(ex.Message, ex);
      }
    }
  }
}
