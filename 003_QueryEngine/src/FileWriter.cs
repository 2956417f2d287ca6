/*
 * Opens a file for writing and keeps the stream in the inherited aiu field. Constructors default
 * to overwriting with no sharing.
 */
namespace QueryEngine
{
    using System;
    using System.IO;

    internal sealed class FileWriter : StreamWrapper
    {
        internal FileWriter(string path) : this(path, false) { }
        internal FileWriter(string path, bool append) : this(path, append, FileShare.None) { }
        internal FileWriter(string path, bool append, FileShare fsTarget)
        {
            try
            {
                // With append set, writing continues at the file's end; otherwise FileMode.Create
                // empties an existing file or creates a new one.
                base.aiu = FileOpener.W(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, fsTarget);
            }
            catch (Exception ex)
            {
                // Every failure, including an IOException, is rethrown as a new IOException with
                // the original as InnerException.
                throw new IOException(ex.Message, ex);
            }
        }
    }
}
