/*
 * Opens a file for writing, either appending or starting over, with a chosen sharing mode, and
 * reports any opening failure as an IOException.
 */
using System;
using System.IO;
using System.Security.Permissions;
using System.Security;
using System.Security.Cryptography;

namespace Records
{
    internal sealed class FileStreamWriter: FileWriterBase
    {
        internal FileStreamWriter(string path)
            : this(path, false)
        {
        }
        /// <summary>
        /// Defaults sharing to FileShare.None.
        /// </summary>
        internal FileStreamWriter(string path, bool append)
            : this(path, append, FileShare.None)
        {
        }
        internal FileStreamWriter(string path, bool append, FileShare share)
        {
            try
            {
                // Append keeps existing content, while Create truncates an existing file or makes
                // a new one.
                j = FileStreamFactory.N(path, append ? System.IO.FileMode.Append : System.IO.FileMode.Create, System.IO.FileAccess.Write, share);
            }
            catch (Exception e)
            {
                // Any exception is rethrown as an IOException with the same message, keeping the
                // original as its inner exception.
                throw new System.IO.IOException(e.Message, e);
            }
        }
    }
}
