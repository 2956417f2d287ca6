/*
 * Opens a file for writing only, either appending or creating it, and reports any failure to open
 * it as an IOException.
 */
using System;

namespace rro150h
{
  sealed class WriteFileStream : XXh
{
  internal WriteFileStream(string path)
    : this(path, false)
  {
  }

  /// <summary>
  /// Defaults to FileShare.None, so no other handle may share the file while this one is open.
  /// </summary>
  internal WriteFileStream(string path, bool append)
    : this(path, append, System.IO.FileShare.None)
  {
  }

  internal WriteFileStream(string path, bool append, System.IO.FileShare share)
  {
    try
    {
      // FileMode.Create truncates an existing file, while Append keeps its contents and writes
      // after them.
      q = XcW.l(path, append ? System.IO.FileMode.Append : System.IO.FileMode.Create, System.IO.FileAccess.Write, share);
    }
    catch (Exception ex)
    {
      // The original exception is kept as the inner exception.
      throw new System.IO.IOException(ex.Message,ex);
    }
  }
}
}
