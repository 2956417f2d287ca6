/*
 * Opens a file for writing through FileStreamFactory and keeps it in the inherited stream field;
 * the shorter constructors default to overwriting with no sharing.
 */
using System;
using System.IO;

namespace XeroRsbScripts
{
    internal sealed class FileWriter : FileStreamBase
    {
        internal FileWriter(string path) : this(path, false)
        {
        }

        internal FileWriter(string path, bool append) : this(path, append, System.IO.FileShare.None)
        {
        }

        internal FileWriter(string path, bool append, FileShare share)
        {
            try
            {
                // Append writes after existing content; Create empties an existing file or makes a
                // new one.
                stream = FileStreamFactory.Open(path, (append ? System.IO.FileMode.Append : System.IO.FileMode.Create), System.IO.FileAccess.Write, share);
            }
            catch (Exception exception)
            {
                // Any failure is rethrown as IOException, keeping the message and the original as
                // inner exception.
                throw new System.IO.IOException(exception.Message, exception);
            }
        }
    }
}
