/*
 * Builds a write-only file wrapper; the shorter constructors chain down with defaults of no append
 * and FileShare.None, and every construction failure surfaces as an IOException.
 */
using System;
using System.IO;

namespace Annotations
{
    internal sealed class FileWriteStream : StreamWrapperBase
    {
        internal FileWriteStream(string path) : this(path, false)
        {
        }

        internal FileWriteStream(string path, bool append) : this(path, append, System.IO.FileShare.None)
        {
        }

        internal FileWriteStream(string path, bool append, System.IO.FileShare share)
        {
            try
            {
                this.m = FileStreamFactory.d(path, append ? System.IO.FileMode.Append : System.IO.FileMode.Create, System.IO.FileAccess.Write, share);
            }
            catch (System.Exception ex)
            {
                // Every caught exception, including one that is already an IOException, is wrapped
                // again; the original stays available as InnerException.
                throw new System.IO.IOException(ex.Message, ex);
            }
        }
    }
}
