/*
 * Opens a file for writing into the inherited outputStream; the shorter constructors chain to the
 * four-argument one, defaulting to overwrite with no sharing.
 */
using System;
using System.IO;

namespace rgo150m
{
    internal sealed class FileWriter : OutputStreamWriter
    {
        internal FileWriter(FilePath file) : this(file.GetPath(), false) { }

        internal FileWriter(string path) : this(path, false) { }

        internal FileWriter(string path, bool append) : this(path, append, FileShare.None) { }

        internal FileWriter(string path, bool append, FileShare share)
        {
            try
            {
                // Without append, Create truncates any existing file.
                outputStream = FilePath.OpenStream(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
            }
            catch (Exception e)
            {
                // Any opening failure becomes an IOException wrapping the original.
                throw new IOException(e.Message, e);
            }
        }
    }
}
