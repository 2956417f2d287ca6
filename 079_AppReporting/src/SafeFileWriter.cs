/*
 * Constructors chain to the three-argument one, defaulting to overwrite with no sharing, and any
 * exception from the factory call is rethrown as an IOException.
 */
using System;
using System.IO;

namespace App.Reporting
{
  internal sealed class SafeFileWriter: OutputStream
  {
    internal SafeFileWriter(string path) : this(path, false)
    {
    }
    internal SafeFileWriter(string path, bool append) : this(path, append, FileShare.None)
    {
    }
    internal SafeFileWriter(string path, bool append, FileShare share)
    {
      try
      {
        m = FileStreamFactory.P(path, (append ? FileMode.Append : FileMode.Create), FileAccess.Write, share);
      }
      catch (Exception ex)
      {
        // The original exception stays as the inner exception.
        throw new System.IO.IOException(ex.Message, ex);
      }
    }
  }
}
