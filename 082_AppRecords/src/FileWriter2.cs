/*
 * Opens a file for writing, either appending or overwriting it, and turns any failure while
 * opening into an IOException.
 */
using System.IO;

namespace App.Records
{
    internal sealed class FileWriter2 : FileStreamBase
    {
        /// <summary>
        /// Passes append as false, so FileMode.Create overwrites an existing file.
        /// </summary>
        internal FileWriter2(string path) : this(path, false)
        {
        }
        internal FileWriter2(string path, bool append) : this(path, append, FileShare.None)
        {
        }
        internal FileWriter2(string path, bool append, FileShare share)
        {
            try
            {
                base.D = FileOpener2.T(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
            }
            catch (System.Exception ex)
            {
                // Keeps the original message and exception as the inner exception, so callers only
                // need to catch IOException.
                throw new IOException(ex.Message, ex);
            }
        }
    }
}
