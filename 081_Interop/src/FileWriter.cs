/*
 * Opens a file for write-only access; each shorter constructor fills in defaults (no append,
 * FileShare.None) and forwards to the last, which stores FileOpener.Y's result in P.
 */
using System;
using System.IO;

namespace Interop
{
    internal sealed class FileWriter : StreamBase
    {
        internal FileWriter(FileOpener opener) : this(opener.R(), false)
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
                this.P = FileOpener.Y(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
            }
            catch (Exception ex)
            {
                // Any failure reaches callers as an IOException, keeping the original message and
                // exception as inner.
                throw new IOException(ex.Message, ex);
            }
        }
    }
}
