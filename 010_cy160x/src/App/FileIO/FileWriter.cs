/*
 * Opens a file for writing through FileOpener and stores the stream in the base class; the shorter
 * constructors default to overwriting the file and allowing no sharing.
 */
using System;
using System.IO;

namespace App.FileIO
{
  internal sealed class FileWriter : FileStreamBase
  {
    internal FileWriter(string path)
      : this(path, false)
    {
    }

    internal FileWriter(string path, bool append)
      : this(path, append, FileShare.None)
    {
    }

    internal FileWriter(string path, bool append, FileShare share)
    {
      try
      {
        this.Stream = FileOpener.Open(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
      }
      catch (Exception ex)
      {
        // Any failure while opening is rethrown as an IOException that keeps the original message
        // and holds the original exception as its inner exception.
        throw new IOException(ex.Message, ex);
      }
    }
  }
}
