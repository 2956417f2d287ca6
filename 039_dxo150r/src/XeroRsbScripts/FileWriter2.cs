/*
 * Opens a file write-only, creating or overwriting it unless append is set, and keeps the stream
 * in the inherited field; the shorter constructors default to overwrite with no sharing.
 */
using System;
using System.IO;

namespace XeroRsbScripts
{
    internal sealed class FileWriter2 : FileStreamBase2
    {
        internal FileWriter2(string path) : this(path, false)
        {
        }

        internal FileWriter2(string path, bool append) : this(path, append, FileShare.None)
        {
        }

        internal FileWriter2(string path, bool append, FileShare share)
        {
            try
            {
                this.stream = FileOpener.Open(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
            }
            catch (Exception ex)
            {
                // Any failure while opening surfaces as an IOException wrapping the original
                // exception.
                throw new IOException(ex.Message, ex);
            }
        }
    }
}
