/*
 * Opens a write-only file stream for the given path when constructed, creating or appending, and
 * stores it in the inherited field l.
 */
using System;
using System.IO;

namespace App.Naming
{
    internal sealed class FileWriter2 : WriterBase
    {
        internal FileWriter2(string path) : this(path, false) { }
        /// <summary>
        /// Sharing defaults to FileShare.None, so other handles can't open the file meanwhile.
        /// </summary>
        internal FileWriter2(string path, bool append) : this(path, append, FileShare.None) { }
        internal FileWriter2(string path, bool append, FileShare share)
            : base()
        {
            try
            {
                // FileMode.Create truncates an existing file; Append keeps its contents.
                l = FileStreamFactory2.y(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
            }
            catch (Exception ex)
            {
                // Every failure surfaces as IOException, keeping the original as inner exception.
                throw new IOException(ex.Message, ex);
            }
        }
    }
}
