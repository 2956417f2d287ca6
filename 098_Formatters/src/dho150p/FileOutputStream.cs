/*
 * Opens a file for writing through KBE.o, either appending or creating it anew, and reports any
 * failure as an IOException.
 */
using System;
using System.IO;

namespace dho150p
{
    internal sealed class FileOutputStream : Kjw
    {
        internal FileOutputStream(string path) : this(path, false)
        {
        }

        internal FileOutputStream(string path, bool append) : this(path, append, FileShare.None)
        {
        }

        internal FileOutputStream(string path, bool append, FileShare share)
        {
            try
            {
                // FileMode.Append keeps existing content and writes at its end, while
                // FileMode.Create makes a new file or truncates an existing one.
                this.b = KBE.o(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
            }
            catch (Exception ex)
            {
                // Every opening failure surfaces as IOException, with the original exception kept
                // as InnerException.
                throw new IOException(ex.Message, ex);
            }
        }
    }
}
