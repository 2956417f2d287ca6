/*
 * Opens a file for writing only, truncating it or appending, and turns any failure during opening
 * into an IOException; IndexedFile just passes its index and name to its base.
 */
using System;
using System.IO;

namespace App.Querying
{
  internal sealed class WriteOnlyFile : FileStreamBase
  {
    internal WriteOnlyFile(string path) : this(path, false) { }
    internal WriteOnlyFile(string path, bool append) : this(path, append, FileShare.None) { }
    /// <summary>
    /// Any exception from FileOpener.g is rethrown as an IOException that keeps the original
    /// message and inner exception.
    /// </summary>
    internal WriteOnlyFile(string path, bool append, FileShare share)
    { try { j = FileOpener.g(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share); }
      catch (Exception e) { throw new IOException(e.Message, e); } }
  }
  internal sealed class IndexedFile : FileEntryBase
  { public IndexedFile(int index, string name) : base(index, name) { } }
}
