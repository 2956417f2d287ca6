/*
 * Opens a file for write-only access; the shorter constructors chain down, defaulting append to
 * false and sharing to none.
 */
using System;
using System.IO;

namespace App.Session
{
    internal sealed class FileWriter : FileStreamBase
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
                // With append set, FileMode.Append is used; otherwise FileMode.Create replaces any
                // existing file.
                this.g = FileStreamFactory.F(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
            }
            catch (Exception ex)
            {
                // Any failure is rethrown as IOException, keeping the original message and
                // exception.
                throw new IOException(ex.Message, ex);
            }
        }
    }
}
