/*
 * Opens a file for writing through FileStreamFactory.m and keeps the result in n; the shorter
 * constructors default to truncating and exclusive sharing, and any opening failure surfaces as an
 * IOException.
 */
using System;
using System.IO;

namespace ODataConnector
{
    internal sealed class WrappedFileWriter : FileStreamBase
    {
        internal WrappedFileWriter(string path)
             : this(path, false)
        {
        }

        internal WrappedFileWriter(string path, bool append)
             : this(path, append, FileShare.None)
        {
        }

        internal WrappedFileWriter(string path, bool append, FileShare share)
        {
            try
            {
                // With append false, FileMode.Create truncates an existing file rather than
                // writing over its start.
                n = FileStreamFactory.m(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
            }
            catch (Exception ex)
            {
                // Keeps the original exception as the inner exception, so callers need only catch
                // IOException.
                throw new IOException(ex.Message, ex);
            }
        }
    }
}
