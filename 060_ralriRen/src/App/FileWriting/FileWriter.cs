/*
 * Opens a file write-only for a writer stream, with every failure surfacing as an IOException.
 */
namespace App.FileWriting {

	using System;
	using System.IO;

  internal sealed class FileWriter : WriteStreamBase {

    /// <summary>
    /// Defaults to overwriting the file and denying other handles any sharing.
    /// </summary>
    internal FileWriter(String path) : this(path, false) {
    }

    internal FileWriter(String path, Boolean append) : this(path, append, FileShare.None) {
    }

    internal FileWriter(String path, Boolean append, FileShare share) {
      try {
        u = FileStreams.i(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
      } catch (Exception ex) {
        // The original exception stays as InnerException.
        throw new IOException(ex.Message, ex);
      }
    }
  }
}
