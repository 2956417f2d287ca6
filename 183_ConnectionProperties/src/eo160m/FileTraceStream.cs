/*
 * Constructors chain to the three-argument one, defaulting to overwrite and FileShare.None; it
 * passes the path and a write-only mode to EyH.c.
 */
using System;
using System.IO;
using System.Security;


namespace eo160m
{
  sealed class FileTraceStream : CSo
  {
    internal static char[] chars;

    internal FileTraceStream(string path)
      : this(path, false)
    {
    }

    internal FileTraceStream(string path, bool append)
      : this(path, append, FileShare.None)
    {
    }

    internal FileTraceStream(string path, bool append, FileShare share)
    {
      try
      {
        x = EyH.c(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
      }
      catch (Exception ex)
      {
        // Every failure surfaces as IOException, with the original kept as inner exception.
        throw new IOException(ex.Message, ex);
      }
    }
  }
}
