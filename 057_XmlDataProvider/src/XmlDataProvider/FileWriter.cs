/*
 * Opens a file for writing; the shorter constructors default to overwriting with no sharing, and
 * any failure to open is rethrown as an IOException.
 */
using System;
using System.IO;

namespace XmlDataProvider
{
    internal sealed class FileWriter : IOutputStream
    {
        internal FileWriter(string path)
            : this(path, false)
        {
        }

        internal FileWriter(string path, bool append)
            : this(path, append, System.IO.FileShare.None)
        {
        }

        internal FileWriter(string path, bool append, FileShare share)
        {
            try
            {
                // Append mode keeps what the file already holds, while Create replaces its
                // contents.
                ftw = FileReader.V(path, (append ? FileMode.Append : FileMode.Create), FileAccess.Write, share);
            }
            catch (Exception ex)
            {
                // Callers only see IOException, with the original exception kept as the inner one.
                throw new IOException(ex.Message, ex);
            }
        }
    }
}
