/*
 * Opens a file for writing through Omd.i and keeps the result in the inherited T; the shorter
 * constructors default to overwriting and no sharing.
 */
namespace dko150S
{
    using System;
    using System.IO;

    internal sealed class FileOutputStream : Ovx
    {
        internal static byte[] SharedBuffer;

        internal FileOutputStream(string path) : this(path, false)
        {
        }

        internal FileOutputStream(string path, bool append) : this(path, append, System.IO.FileShare.None)
        {
        }

        internal FileOutputStream(string path, bool append, System.IO.FileShare share)
        {
            try
            {
                // When append is false, FileMode.Create is used, so any existing file's contents
                // are replaced.
                this.T = Omd.i(path, append ? FileMode.Append : FileMode.Create, System.IO.FileAccess.Write, share);
            }
            catch (Exception exception)
            {
                // Every failure, whatever its type, reaches callers as an IOException with the
                // original exception as its inner exception.
                throw new IOException(exception.Message, exception);
            }
        }
    }
}
