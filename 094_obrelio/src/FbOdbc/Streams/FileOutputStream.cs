/*
 * Opens a file for writing through FileSystem.OpenStream, overwriting it or appending to it, and
 * rethrows any failure to open as an IOException that keeps the original error.
 */
using System;
using System.IO;

namespace FbOdbc.Streams
{
  internal sealed class FileOutputStream : StreamWrapper
  {
    /// <summary>
    /// Defaults to overwriting the file and to FileShare.None, which refuses sharing with other
    /// openers.
    /// </summary>
    internal FileOutputStream(string path) : this(path, false)
    {
    }

    internal FileOutputStream(string path, bool append) : this(path, append, FileShare.None)
    {
    }

    internal FileOutputStream(string path, bool append, FileShare share)
    {
      try
      {
        this.InnerStream = FileSystem.OpenStream(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
      } 
      catch (Exception e)
      {
        throw new IOException(e.Message, e);
      }
    }
  }
}
