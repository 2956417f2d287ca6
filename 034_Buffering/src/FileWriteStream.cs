/*
 * Opens a file for writing, appending or else creating it anew, and stores the stream in the
 * inherited Stream property.
 */
using System;
using System.IO;

namespace Buffering
{
    internal sealed class FileWriteStream : FileStreamBase
    {
        /// <summary>
        /// Both shorter constructors pass FileShare.None, so no other open of the file is allowed
        /// while this stream holds it.
        /// </summary>
        internal FileWriteStream(string path)
          : this(path, false, FileShare.None)
        {
        }

        internal FileWriteStream(string path, bool append)
          : this(path, append, FileShare.None)
        {
        }

        internal FileWriteStream(string path, bool append, FileShare share)
        {
            try
            {
                this.Stream = FileStreamFactory.Open(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
            }
            catch (Exception ex)
            {
                // Any open failure becomes an IOException, with the original kept as the inner
                // exception.
                throw new IOException(ex.Message, ex);
            }
        }
    }
}
