using System;
using System.IO;

#pragma warning disable 1591

namespace FileStorage
{
    /// <summary>
    /// Writes data to a file.
    /// </summary>
    internal sealed class FileWriter : StreamWrapper
    {
        /// <summary>
        /// Initializes the FileWriter object.
        /// </summary>
        /// <param name="fileName">The path of the file to write to.</param>
        internal FileWriter(string fileName) : this(fileName, false)
        {
        }

        /// <summary>
        /// Initializes the FileWriter object.
        /// </summary>
        /// <param name="fileName">The path of the file to write to.</param>
        /// <param name="append">True to append to the end of the file, false to clear and overwrite the file.</param>
        internal FileWriter(string fileName, bool append) : this(fileName, append, FileShare.None)
        {
        }

        /// <summary>
        /// Initializes the FileWriter object.
        /// </summary>
        /// <param name="fileName">The path of the file to write to.</param>
        /// <param name="append">True to append to the end of the file, false to clear and overwrite the file.</param>
        /// <param name="fileShare">The share permissions of the file</param>
        internal FileWriter(string fileName, bool append, FileShare fileShare)
        {
            try
            {
                // Append creates the file if missing and writes at its end, and it only works with
                // write-only access. Create empties an existing file.
                stream = FileStreamFactory.Open(fileName, append ? FileMode.Append : FileMode.Create, FileAccess.Write, fileShare);
            }
            catch (Exception ex)
            {
                // Any failure, including a bad path or denied access, becomes an IOException that
                // keeps the original message and inner exception, so callers need to catch only
                // one type.
                throw new IOException(ex.Message, ex);
            }
        }
    }
}
