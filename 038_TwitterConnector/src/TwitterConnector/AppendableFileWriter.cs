/*
 * Opens a file for writing through constructors that chain to one choosing append or create mode
 * and a sharing setting, and turns any open failure into an IOException.
 */
using System;
using System.IO;

namespace TwitterConnector
{
    internal sealed class AppendableFileWriter : FileHandle
    {
        internal AppendableFileWriter(string path)
            : this(path, false)
        {
        }

        internal AppendableFileWriter(string path, bool append)
            : this(path, append, FileShare.None)
        {
        }

        internal AppendableFileWriter(string path, bool append, FileShare share)
        {
            try
            {
                // With append false, FileMode.Create empties an existing file.
                this.H = PathHelper.N(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
            }
            catch (Exception ex)
            {
                // The message and inner exception are kept.
                throw new IOException(ex.Message, ex);
            }
        }
    }
}
