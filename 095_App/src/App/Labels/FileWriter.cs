/*
 * Wraps a file opened for writing as a ByteStream; the shorter constructors default to overwriting
 * it and to exclusive access.
 */
namespace App.Labels
{
    using System.IO;
    using System;

    internal sealed class FileWriter : ByteStream
    {
        internal FileWriter(string path) : this(path, false)
        {
        }
        internal FileWriter(string path, bool append) : this(path, append, FileShare.None)
        {
        }

        internal FileWriter(string path, bool append, FileShare share)
        {
            try
            {
                // Append keeps the existing content; otherwise FileMode.Create creates the file or
                // empties it.
                this.q = PathSeparators.u
                    (path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
            }
            catch (Exception ex)
            {
                // Any failure while opening surfaces as an IOException, with the original
                // exception kept as its inner exception.
                throw new System.IO.IOException(ex.Message, ex);
            }
        }
    }
}
