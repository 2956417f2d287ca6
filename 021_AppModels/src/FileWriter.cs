using System;
using System.IO;

namespace App.Models
{

    /// <summary>
    /// Opens a file for writing, appending to it or creating it anew.
    /// </summary>
    internal sealed class FileWriter : FileWriterBase
    {
        internal FileWriter(string path) : this(path, false) { }

        internal FileWriter(string path, bool append) : this(path, append, FileShare.None) { }

        internal FileWriter(string path, bool append, FileShare share)
        {
            try
            {
                // Create truncates an existing file; Append keeps its contents and writes at the
                // end.
                t = FileOpener.Open(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
            }
            catch (Exception e)
            {
                // Every opening failure surfaces as IOException, with the original kept as the
                // inner exception.
                throw new IOException(e.Message, e);
            }
        }

    }


}
