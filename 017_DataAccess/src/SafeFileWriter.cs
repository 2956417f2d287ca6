/*
 * Opens a file for writing through PathSeparatorProvider.OpenFile and keeps the result in the
 * stream field; any exception thrown while opening is rethrown as an IOException.
 */
using System;
using System.IO;

namespace DataAccess
{
    internal sealed class SafeFileWriter : FileWriterBase
    {
        internal SafeFileWriter(string path) : this(path, false)
        {
        }

        /// <summary>
        /// Passes FileShare.None, asking that no other handle share the file while it is open.
        /// </summary>
        internal SafeFileWriter(string path, bool append) : this(path, append, FileShare.None)
        {   
        }

        internal SafeFileWriter(string path, bool append, FileShare share)
        {
            try
            {
                // With append set to false, FileMode.Create replaces any existing content.
                stream = PathSeparatorProvider.OpenFile(path, (append ? FileMode.Append : FileMode.Create), FileAccess.Write, share);
                return;
            }
            catch (Exception exception)
            {
                // Keeps the original exception as InnerException, so callers can catch IOException
                // alone.
                throw new IOException(exception.Message, exception);
            }
        }
    }
}
