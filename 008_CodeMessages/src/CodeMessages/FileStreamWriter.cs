/*
 * Opens a file for writing, defaulting to overwrite with no sharing, and turns any failure while
 * opening into an IOException.
 */
using System;
using System.IO;

namespace CodeMessages
{
    internal sealed class FileStreamWriter : FileWriterBase
    {
        internal FileStreamWriter(string path)
            : this(path, false)
        {
        }

        internal FileStreamWriter(string path, bool append)
            : this(path, append, FileShare.None)
        {
        }

        internal FileStreamWriter(string path, bool append, FileShare share)
        {
            try
            {
                // When append is true, writing starts at the file's end; when false, the file is
                // created or truncated.
                W = FileOpener2.q(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
            }
            catch (Exception ex)
            {
                // The original exception is kept as the inner cause.
                throw new IOException(ex.Message, ex);
            }
        }
    }
}
