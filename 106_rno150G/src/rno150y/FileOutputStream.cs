/*
 * Opens a file for writing through chained constructors that default to overwriting with no
 * sharing, and turns any failure while opening into an IOException.
 */
using System;
using System.IO;

namespace rno150y
{
    internal sealed class FileOutputStream : eoA
    {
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
                // Append keeps existing content; otherwise FileMode.Create truncates or creates
                // the file.
                this.L = ehp.B(path, append ? System.IO.FileMode.Append : System.IO.FileMode.Create, System.IO.FileAccess.Write, share);
            }
            catch (System.Exception e)
            {
                // The original exception stays as the inner exception.
                throw new System.IO.IOException(e.Message, e);
            }
        }
    }
}
