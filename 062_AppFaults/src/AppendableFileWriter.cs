/*
 * Opens a write-only file stream for the base writer, truncating or appending, and turns any
 * failure into an IOException.
 */
namespace App.Faults
{
    using System;
    using System.IO;

    internal sealed class AppendableFileWriter : StreamWriterBase
    {
        internal AppendableFileWriter(string path) : this(path, false)
        {
        }

        /// <summary>
        /// The default FileShare.None lets no other handle open the file while it is held.
        /// </summary>
        internal AppendableFileWriter(string path, bool append) : this(path, append, System.IO.FileShare.None)
        {
        }

        internal AppendableFileWriter(string path, bool append, System.IO.FileShare share)
        {
            try
            {
                this.q = FileStreamFactory.b(path, append ? System.IO.FileMode.Append : System.IO.FileMode.Create, System.IO.FileAccess.Write, share);
            }
            catch (Exception exception1)
            {
                // The original exception stays as the inner exception, and its message is kept.
                throw new IOException(exception1.Message, exception1);
            }
        }
    }
}
