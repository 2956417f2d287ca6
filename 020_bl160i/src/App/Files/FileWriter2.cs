/*
 * Opens a file for writing through NativeFile and stores the result in the Handle from
 * FileWriterBase; the shorter constructors default to non-append and FileShare.None.
 */
using System;
using System.IO;

namespace App.Files
{
    internal sealed class FileWriter2 : FileWriterBase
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
                this.Handle = NativeFile.Open(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
            }
            catch (Exception ex)
            {
                // Any failure while opening is rethrown as IOException, keeping the original
                // message and the original exception as inner.
                throw new IOException(ex.Message, ex);
            }
        }
    }
}
