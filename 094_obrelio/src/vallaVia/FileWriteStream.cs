/*
 * Opens a file for writing and turns any failure during opening into an IOException. The shorter
 * constructors default to overwriting rather than appending, and to FileShare.None.
 */
using System.IO;

namespace vallaVia
{
    internal sealed class FileWriteStream : wyN
    {
        internal FileWriteStream(string filePath)
            : this(filePath, false)
        {
        }

        internal FileWriteStream(string filePath, bool append)
            : this(filePath, append, FileShare.None)
        {
        }

        internal FileWriteStream(string filePath, bool append, FileShare share)
        {
            try
            {
                // FileMode.Create truncates an existing file, while FileMode.Append keeps its
                // content.
                this.g = wBS.J(filePath, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
            }
            catch (System.Exception ex)
            {
                // Any exception, not only I/O errors, leaves the constructor as an IOException
                // that keeps the original as its inner exception.
                throw new IOException(ex.Message, ex);
            }
        }
    }
}
