using System;
using System.IO;
namespace App.FileWriting
{
    /// <summary>
    /// Exclusive file stream
    /// </summary>
    internal sealed class FileWriter2 : StreamWriterBase
    {
        /// <summary>
        /// Create exclusive file for writing, replacing any existing content.
        /// </summary>
        /// <param name="path">The file to open or create.</param>
        internal FileWriter2(string path)
            : this(path, false)
        {
        }
        /// <summary>
        /// Create exclusive file for writing but not shared.
        /// </summary>
        /// <param name="path">The file to open or create.</param>
        /// <param name="append">if true, append to end of file.</param>
        internal FileWriter2(string path, bool append)
            : this(path, append, FileShare.None)
        {
        }
        /// <summary>
        /// Create exclusive file for writing.
        /// </summary>
        /// <param name="path">The file to open or create.</param>
        /// <param name="append">if true, append to end of file.</param>
        /// <param name="share">The type of access other file streams have to the same file.</param>
        internal FileWriter2(string path, bool append, FileShare share)
        {
            try
            {
                // FileMode.Append works only with write-only access. It creates a missing file and
                // writes after any existing content, while FileMode.Create empties an existing
                // file.
                this.stream = FileOpener.Open(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
            }
            catch (Exception ex)
            {
                // Every failure, including bad arguments or denied access, becomes an IOException
                // with the original kept as the inner exception, so callers catch one type.
                throw new IOException(ex.Message, ex);
            }
        }
    }
}
