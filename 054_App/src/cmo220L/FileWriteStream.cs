/*
 * Opens a file for writing and stores the handle from xiC.X in v, appending or truncating; the
 * shorter constructors default to no append and FileShare.None.
 */
using System;
using System.IO;

namespace cmo220L
{
    internal sealed class FileWriteStream : xvp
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
                // FileMode.Create truncates an existing file.
                this.v = xiC.X(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
            }
            catch (Exception ex)
            {
                // Any failure becomes an IOException wrapping the original.
                throw new IOException(ex.Message, ex);
            }
        }
    }
}
