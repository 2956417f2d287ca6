/*
 * Opens a file for write-only access; the shorter constructors chain down, defaulting to Create
 * mode and FileShare.None.
 */
using System;
using System.IO;

namespace App.Keyed
{
    internal sealed class FileWriter : FileStreamBase
    {
        internal FileWriter(string path)
            : this(path, false)
        {
        }

        internal FileWriter(string path, bool append)
            : this(path, append, FileShare.None)
        {
        }

        internal FileWriter(string path, bool append, FileShare fileShare)
        {
            try
            {
                base.b = FileOpener.R(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, fileShare);
            }
            catch (Exception ex)
            {
                // Any exception from opening is rethrown as IOException, keeping its message and
                // the original as inner exception.
                throw new IOException(ex.Message, ex);
            }
        }
    }
}
