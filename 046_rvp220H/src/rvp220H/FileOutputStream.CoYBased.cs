/*
 * Opens a path for writing, with constructors chaining down to one that defaults to overwriting
 * and no sharing, and keeps the stream from IeZ.S in C.
 */
namespace rvp220H
{
    using System;
    using System.IO;

    sealed class FileOutputStream : CoY
    {
        internal FileOutputStream(IeZ file) : this(file.P()) { }

        internal FileOutputStream(String value) : this(value, false) { }

        internal FileOutputStream(String value, bool append) : this(value, append, FileShare.None) { }

        internal FileOutputStream(String value, bool append, FileShare share)
        {
            try
            {
                // FileMode.Create truncates any existing file.
                C = IeZ.S(value, append ? FileMode.Append : FileMode.Create,
                          FileAccess.Write, share);
            }
            catch (Exception e)
            {
                // Any failure becomes an IOException wrapping the original.
                throw new IOException(e.Message, e);
            }
        }
    }
}
