/*
 * Opens a file for writing, either truncating it or appending to it, with no sharing unless a
 * FileShare is given, and rethrows any open failure as an IOException.
 */
using System;
using System.IO;

namespace Streams
{
    internal sealed class FileOutputStream : OutputStream
    {
        internal FileOutputStream(string path) : this(path, false)
        {
        }

        internal FileOutputStream(string path, bool append) : this(path, append, FileShare.None)
        {
        }

        internal FileOutputStream(string path, bool append, FileShare share)
        {
            try
            {
                // FileMode.Create truncates an existing file.
                stream = FileHelper.Open(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
            }
            catch (Exception e)
            {
                // Callers see only IOException, with the original message and the original
                // exception as its inner exception.
                throw new IOException(e.Message, e);
            }
        }
    }
}
