using System;
using System.IO;
namespace App.Records
{
  internal sealed  class FileWriter : WriterBase
  {
    internal FileWriter(FileOpener opener)
      : this(opener.GetPath(), false)
    {
    }

    internal FileWriter(string path)
      : this(path, false)
    {
    }

    internal FileWriter(string path, bool append)
      : this(path, append, FileShare.None)
    {
    }

    /// <summary>
    /// All other constructors end here; append picks FileMode.Append, otherwise FileMode.Create
    /// overwrites, and sharing defaults to FileShare.None.
    /// </summary>
    internal FileWriter(string path, bool append, FileShare share)
    {
      try
      {
        stream = FileOpener.Open(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
      }
      catch (Exception e)
      {
        // Any opening failure, whatever its type, is rethrown as an IOException keeping the
        // original as its inner exception.
        throw new IOException(e.Message, e);
      }
    }
  }
}
