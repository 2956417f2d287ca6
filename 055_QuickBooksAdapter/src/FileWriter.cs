/*
 * Opens a file for writing; each shorter constructor defaults to overwriting with FileShare.None,
 * and the full constructor rewraps any failure to open as an IOException.
 */
using System;
using System.IO;
namespace QuickBooksAdapter
{
    internal sealed class FileWriter : FileStreamBase
    {
        internal FileWriter(FileOpener fileOpener) : this(fileOpener.u(), false)
        {
        }
        internal FileWriter(string path) : this(path, false)
        {
        }
        internal FileWriter(string path, bool append) : this(path, append, FileShare.None)
        {
        }
        internal FileWriter(string path, bool append, FileShare share)
        {
            try
            {
                // FileMode.Create truncates an existing file, while FileMode.Append keeps its
                // contents and writes after them.
                this.q = FileOpener.l(path, (append ? FileMode.Append : FileMode.Create), FileAccess.Write, share);
            }
            catch (Exception ex)
            {
                // The original exception is kept as InnerException.
                throw new IOException(ex.Message, ex);
            }
        }
    }
}
