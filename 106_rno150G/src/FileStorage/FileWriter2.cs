using System;
using System.IO;
using System.Security;

namespace FileStorage {
  #region Public Classes
  /// <summary>
  /// A basic writer that either sets the opened file to empty when writing begins or appends to it.
  /// </summary>
  internal sealed class FileWriter2 : WritableStreamBase {
    #region Public Constructors
    /// <summary>
    /// Create an instance of this class.
    /// </summary>
    /// <param name="fileName">The name of the file to write.</param>
    internal FileWriter2(string fileName) : this(fileName, false) { }

    /// <summary>
    /// Create an instance of this class that truncates or appends depending on append.
    /// </summary>
    /// <param name="name">For example, "MyFile.txt"</param>
    /// <param name="append">true to append to the file, false to truncate or create it</param>
    internal FileWriter2(string name, bool append) : this(name, append, FileShare.None) { }

    /// <summary>
    /// Create an instance of this class that truncates or appends depending on append, with the specified sharing mode.
    /// </summary>
    /// <param name="name">For example, "MyFile.txt"</param>
    /// <param name="append">true to append to the file, false to truncate or create it</param>
    /// <param name="share">The sharing mode.</param>
    internal FileWriter2(string name, bool append, FileShare share) {
      try {
        // Append opens or creates the file and writes at its end, while Create empties an existing
        // file. With the default FileShare.None, no other handle can open the file while this one
        // stays open.
        o = FileStreamFactory2.s(name, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
      } catch (Exception x) {
        // Every failure, including argument and security errors, surfaces as IOException, with the
        // original kept as the inner exception.
        throw new IOException(x.Message, x);
      }
    }
    #endregion Public Constructors
  }
  #endregion Public Classes
}
