/*
 * Opens a file for writing in Append or Create mode and keeps the result in the inherited stream
 * field, rethrowing any opening failure as an IOException.
 */
using System;
using System.IO;

namespace FileStreams
{
    internal sealed class FileOutputStream : OutputStream
    {
        internal FileOutputStream(string path) : this(path, false)
        {
        }

        /// <summary>
        /// Defaults to FileShare.None, so the file is not shared with other handles.
        /// </summary>
        internal FileOutputStream(string path, bool append) : this(path, append, FileShare.None)
        {
        }

        internal FileOutputStream(string path, bool append, FileShare share)
        {
            try
            {
                stream = FileOpener.Open(path, append ? FileMode.Append : FileMode.Create,
                    FileAccess.Write, share);
            }
            catch (Exception ex)
            {
                // Keeps the original exception as the inner exception, so callers only need to
                // catch IOException.
                throw new IOException(ex.Message, ex);
            }
        }
    }
}
