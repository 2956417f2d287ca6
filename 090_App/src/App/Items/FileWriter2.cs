/*
 * Sets up a ByteStream for writing to a path; the shorter constructors default to FileMode.Create
 * instead of Append, and to FileShare.None.
 */
using System;
using System.IO;

namespace App.Items
{
    internal sealed class FileWriter2 : ByteStream
    {
        internal FileWriter2(string path) : this(path, false) { }

        internal FileWriter2(string path, bool append) : this(path, append, FileShare.None) { }

        internal FileWriter2(string path, bool append, FileShare share)
        {
            // Any failure while opening is rethrown as an IOException that keeps the original
            // message and inner exception, so callers need catch only that type.
            try { Q = PathHelper.r(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share); }
            catch (Exception ex) { throw new IOException(ex.Message, ex); }
        }
    }
}
