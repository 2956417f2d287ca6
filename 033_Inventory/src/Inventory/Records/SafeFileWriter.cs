/*
 * Opens a file for writing, with constructors chaining in defaults, and rewraps any failure while
 * opening as an IOException.
 */
using System;
using System.IO;

namespace Inventory.Records
{
    internal sealed class SafeFileWriter : FileStreamBase2
    {
        internal SafeFileWriter(string path) : this(path, false)
        {
        }

        /// <summary>
        /// Defaults sharing to FileShare.None, so other opens of the file are refused.
        /// </summary>
        internal SafeFileWriter(string path, bool append) : this(path, append, FileShare.None)
        {
        }

        internal SafeFileWriter(string path, bool append, FileShare share)
        {
            try
            {
                // Create truncates an existing file; Append keeps its content.
                this.F = FileStreamFactory.d(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
            }
            catch (Exception e)
            {
                throw new IOException(e.Message, e);
            }
        }
    }
}
