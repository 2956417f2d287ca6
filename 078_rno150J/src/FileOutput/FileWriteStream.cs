/*
 * Opens a path for write access through chained constructors that default to Create mode and
 * FileShare.None, and turns any failure while opening into an IOException.
 */
using System;
using System.IO;

namespace FileOutput
{
    internal sealed class FileWriteStream : FileStreamBase
    {
        internal FileWriteStream(string path) : this(path, false)
        {
        }

        internal FileWriteStream(string path, bool append) : this(path, append, FileShare.None)
        {
        }

        internal FileWriteStream(string path, bool append, FileShare share)
        {
            try
            {
                // append true selects FileMode.Append; false selects FileMode.Create, which
                // replaces an existing file's contents.
                this.m = FileOpener.N(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
            }
            catch (Exception ex)
            {
                // Keeps the original message and nests the caught exception as InnerException.
                throw new IOException(ex.Message, ex);
            }
        }
    }
}
