/*
 * Opens a file for writing via FileOpener and keeps the stream in the inherited Stream; the
 * shorter constructors default to overwriting with no sharing.
 */
using System;
using System.IO;

namespace App.Core
{
  internal sealed class FileWriter2 : StreamHolder
  {
    internal FileWriter2(string path) : this(path, false) { }

    internal FileWriter2(string path, bool append) : this(path, append, FileShare.None) { }

    internal FileWriter2(string path, bool append, FileShare share)
    {
      try
      {
        Stream = FileOpener.Open(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
      }
      catch (Exception e)
      {
        // Any failure surfaces as IOException, with the original kept as the inner exception.
        throw new IOException(e.Message, e);
      }
    }
  }
}
