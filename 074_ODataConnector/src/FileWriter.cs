/*
 * Opens a file for writing as the InnerStream of StreamBase; the shorter constructors chain into
 * the last, defaulting to overwrite and no sharing.
 */
using System;
using System.IO;

namespace ODataConnector
{
    sealed class FileWriter : StreamBase
    {
        internal FileWriter(FileTarget target) : this(target.GetPath(), false)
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
                // True appends to the file; false uses Create, which truncates an existing file.
                this.InnerStream = FileTarget.Open(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
            }
            catch (Exception ex)
            {
                // Any failure while opening is rethrown as IOException, with the original kept as
                // the inner exception.
                throw new IOException(ex.Message, ex);
            }
        }
    }
}
