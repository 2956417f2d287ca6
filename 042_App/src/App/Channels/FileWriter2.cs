/*
 * Opens a file for writing through chained constructors that default to overwriting and no
 * sharing, then stores the opened handle on the base stream.
 */
namespace App.Channels
{
    using System;
    using System.IO;
    internal sealed class FileWriter2 : DataStream
    {
        internal FileWriter2(FileHandle handle) : this(handle.q(), false)
        {
        }

        internal FileWriter2(string path) : this(path, false)
        {
        }

        internal FileWriter2(string path, bool append) : this(path, append, System.IO.FileShare.None)
        {
        }

        internal FileWriter2(string path, bool append, System.IO.FileShare share)
        {
            try
            {
                // Append keeps existing content; otherwise Create truncates an existing file or
                // makes a new one.
                base.U = FileHandle.W(path, append ? System.IO.FileMode.Append : System.IO.FileMode.Create, System.IO.FileAccess.Write, share);
            }
            catch (System.Exception exception)
            {
                // Any failure becomes an IOException with the original as inner exception, so
                // callers catch one type.
                throw new System.IO.IOException(exception.Message, exception);
            }
        }
    }
}
