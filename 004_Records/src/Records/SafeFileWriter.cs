/*
 * Opens a file as this sink's write-only base stream, truncating it unless appending and unshared
 * by default, and rethrows any opening failure as an IOException.
 */
using System;
using System.IO;

namespace Records
{
    internal sealed class SafeFileWriter : FileSinkBase
    {
        internal SafeFileWriter(string path) : this(path, false) { }
        internal SafeFileWriter(string path, bool append) : this(path, append, FileShare.None) { }
        internal SafeFileWriter(string path, bool append, FileShare share)
        {
            try {
                this.BaseStream = FileOpener.Open(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
            } catch (Exception ex) {
                // Callers need only catch IOException, whatever the open throws, and the original
                // exception stays available as the inner exception.
                throw new IOException(ex.Message, ex);
            }
        }
    }
}
