/*
 * Constructors chain down to one that defaults to overwriting with no sharing, passes the write
 * settings to FileOpener.A and keeps its result in w.
 */
using System;
using System.IO;

namespace App.Pairs
{
    internal sealed class SharedFileWriter : FileWriterBase
    {
        internal SharedFileWriter(string path)
            : this(path, false)
        {
        }

        internal SharedFileWriter(string path, bool append)
            : this(path, append, FileShare.None)
        {
        }

        internal SharedFileWriter(string path, bool append, FileShare share)
        {
            try
            {
                w = FileOpener.A(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
            }
            catch (Exception ex)
            {
                // Any failure, whatever its type, is rethrown as an IOException that keeps the
                // original message and inner exception.
                throw new IOException(ex.Message, ex);
            }
        }
    }
}
