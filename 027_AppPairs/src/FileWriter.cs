/*
 * Builds a writer whose H comes from FileStreamFactory.w; the shorter constructors chain down to
 * the full one, defaulting to create mode with no sharing.
 */
using System;
using System.IO;

namespace App.Pairs
{
    internal sealed class FileWriter : WriterBase
    {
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
                H = FileStreamFactory.w(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
            }
            catch (Exception ex)
            {
                // Any exception, whatever its type, is rethrown as IOException, keeping the
                // message and the original as the inner exception.
                throw new IOException(ex.Message, ex);
            }
        }
    }
}
