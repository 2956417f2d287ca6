/*
 * Builds a write-only sink for a path, defaulting to FileMode.Create and FileShare.None, and
 * reports every construction failure as an IOException.
 */
using System;
using System.IO;

namespace CrmConnector
{
    internal sealed class FileWriter : StreamSinkBase
    {
        internal FileWriter(string path)
            : this(path, false)
        {
        }
    
        internal FileWriter(string path, bool append)
            : this(path, append, System.IO.FileShare.None)
        {
        }

        internal FileWriter(string path, bool append, System.IO.FileShare share)
        {
            try
            {
                // When append is true the mode is FileMode.Append; when false it is
                // FileMode.Create, which overwrites an existing file.
                this.e = FileStreamFactory.A(path, append ? System.IO.FileMode.Append : System.IO.FileMode.Create, System.IO.FileAccess.Write, share);
            }
            catch (System.Exception exception)
            {
                // Keeps the original exception as InnerException and reuses its message.
                throw new System.IO.IOException(exception.Message, exception);
            }
        }
    }
}
