/*
 * Opens a write-only stream through FileOpener, creating or truncating the file unless appending,
 * and keeps it in the stream member.
 */
using System;
using System.IO;

namespace Records
{
    sealed internal class FileWriter : FileStreamBase
    {
        internal FileWriter(String path)
            : this(path, false)
        { }

        internal FileWriter(String path, bool append)
            : this(path, append, FileShare.None) 
        { }

        internal FileWriter(String path, bool append, FileShare fileShare)
        {
            try
            {
                stream = FileOpener.Open(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, fileShare);
            }
            catch (Exception e)
            {
                // Any failure while opening surfaces as IOException, with the original exception
                // kept as the inner exception.
                throw new IOException(e.Message, e);
            }
        }

    }
}
