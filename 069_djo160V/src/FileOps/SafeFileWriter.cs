/*
 * Opens a file for writing; the shorter constructors default to overwriting without sharing, and
 * the open result is stored in the inherited member A.
 */
using System;
using System.IO;

namespace FileOps
{
    internal sealed class SafeFileWriter : StreamBase
    {
        internal SafeFileWriter(string path)
            : this(path, false)
        {
        }

        internal SafeFileWriter(string path, bool append)
            : this(path, append, FileShare.None)
        {
        }

        internal SafeFileWriter(string path, bool append, FileShare share)
        {
            try
            {
                this.A = FileOpener.V(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
            }
            catch (Exception ex)
            {
                // Every failure surfaces as IOException, original kept as inner.
                throw new IOException(ex.Message, ex);
            }
        }
    }
}
