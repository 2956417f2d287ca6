/*
 * Opens a write-only file through RVt.X in Append or Create mode and assigns the result to the
 * inherited field o. Shorter constructors chain down to the four-argument one, defaulting to no
 * append and FileShare.None.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;

namespace rso200I
{
    internal sealed class FileOutputStream : RYh
    {
        internal FileOutputStream(RVt file) : this(file.A(), false)
        {
        }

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
                o = RVt.X(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
            }
            catch (Exception ex)
            {
                // Any failure, whatever its type, is rethrown as IOException with the same message
                // and the original as inner exception.
                throw new IOException(ex.Message, ex);
            }
        }
    }
}
