/*
 * Opens a file for writing and stores the result of CCs.w in M; shorter constructors default to
 * overwriting without sharing.
 */
namespace App.Files
{
    using System;
    using System.IO;

    internal sealed class FileWriter : Vst
    {
        internal FileWriter(string path) : this(path, false)
        {
        }

        internal FileWriter(string path, bool append) : this(path, append, System.IO.FileShare.None)
        {
        }

        internal FileWriter(string path, bool append, System.IO.FileShare share)
        {
            try
            {
                // Append keeps existing content; Create truncates an existing file.
                this.M = CCs.w(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
            }
            catch (Exception exception)
            {
                // Every failure becomes an IOException, keeping the original as inner exception.
                throw new IOException(exception.Message, exception);
            }
        }
    }
}
