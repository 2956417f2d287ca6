/*
 * Opens a file for writing through FileStreams.Open and stores the stream in m_File; the shorter
 * constructors default to overwriting and no sharing.
 */
using System;
using System.IO;

namespace Records
{
    internal sealed class FileWriter : StreamBase
    {
        internal FileWriter(string path)
            : this(path, false)
        { }

        internal FileWriter(string path, bool append)
            : this(path, append, FileShare.None)
        { }

        internal FileWriter(string path, bool append, FileShare fileShare)
        {
            try
            {
                // Create empties any existing file, while Append keeps its content and writes
                // after it.
                this.m_File = FileStreams.Open(
                    path,
                    append ? FileMode.Append : FileMode.Create,
                    FileAccess.Write,
                    fileShare
                );
            }
            catch (Exception e)
            {
                // Any failure while opening becomes an IOException with the original as its inner
                // exception.
                throw new IOException(e.Message, e);
            }
        }
    }
}
