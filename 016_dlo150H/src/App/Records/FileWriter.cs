/*
 * Opens a file for writing: every constructor chains to the last, which stores LocalFile.P's
 * result in W.
 */
using System;

namespace App.Records
{
    internal sealed class FileWriter : WriterBase
    {
        internal FileWriter(LocalFile file) : this(file.f(), false)
        {
        }

        internal FileWriter(string path) : this(path, false)
        {
        }

        /// <summary>
        /// FileShare.None lets no other open share the file.
        /// </summary>
        internal FileWriter(string path, bool append) : this(path, append, System.IO.FileShare.None)
        {
        }

        internal FileWriter(string path, bool append, System.IO.FileShare share)
        {
            try
            {
                // Append keeps existing content, while Create overwrites it.
                this.W = LocalFile.P(path, append ? System.IO.FileMode.Append : System.IO.FileMode.Create, System.IO.FileAccess.Write, share);
            }
            catch (System.Exception ex)
            {
                // Any failure becomes an IOException with the same message, keeping the original
                // as its inner exception.
                throw new System.IO.IOException(ex.Message, ex);
            }
        }
    }
}
