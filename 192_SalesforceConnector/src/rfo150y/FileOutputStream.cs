/*
 * Opens a file for writing, either truncating or appending, and turns any failure while opening
 * into an IOException.
 */
using System;
using System.IO;

namespace rfo150y
{
    internal sealed class FileOutputStream : Lht
    {
        internal FileOutputStream(string path) : this(path, false)
        {
        }

        /// <summary>
        /// FileShare.None is the default, so other handles cannot open the file while this one is
        /// open.
        /// </summary>
        internal FileOutputStream(string path, bool append) : this(path, append, FileShare.None)
        {
        }

        internal FileOutputStream(string path, bool append, FileShare share)
        {
            try
            {
                // When append is false, FileMode.Create replaces an existing file's contents.
                this.P = LVp.o(path, (!append) ? FileMode.Create : FileMode.Append, FileAccess.Write, share);
            }
            catch (Exception ex)
            {
                // The original message and exception are kept.
                throw new IOException(ex.Message, ex);
            }
        }
    }
}
