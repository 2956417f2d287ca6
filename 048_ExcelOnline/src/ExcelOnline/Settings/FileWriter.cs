/*
 * Opens a file for writing; the shorter constructors default to overwrite mode and no sharing.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;

namespace ExcelOnline.Settings {
    internal sealed class FileWriter : StreamWriterBase
    {
        internal FileWriter(string path) : this(path, false)
        {
        }

        internal FileWriter(string path, bool append) : this(path, append, FileShare.None)
        {
        }

        internal FileWriter(string path, bool append, FileShare share)
        {
            try {
                n = FileOpener.G(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
            }
            catch (Exception ex) {
                // Any failure, whatever its type, reaches callers as an IOException carrying the
                // original as its inner exception.
                throw new IOException(ex.Message, ex);
            }
        }
    }
}
