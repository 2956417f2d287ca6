/*
 * Opens a file for writing; the shorter constructors all chain to the last one, defaulting to
 * Create mode, which overwrites the file, and to no sharing with other handles.
 */
using System;

namespace App.Buffers
{
    internal sealed class FileWriter : IUploadStream
    {
        internal FileWriter(LocalFile file) : this(file.w(), false) { }

        internal FileWriter(string path) : this(path, false) { }

        internal FileWriter(string path, bool append) : this(path, append, System.IO.FileShare.None) { }

        internal FileWriter(string path, bool append, System.IO.FileShare share)
        {
            try
            {
                e = LocalFile.s(path, append ? System.IO.FileMode.Append : System.IO.FileMode.Create, System.IO.FileAccess.Write, share);
            }
            catch (Exception exc)
            {
                // Any failure while opening surfaces as an IOException that keeps the original
                // exception as its inner exception.
                throw new System.IO.IOException(exc.Message, exc);
            }
        }
    }
}
