/*
 * Write-only file writer whose shorter constructors default to Create mode and FileShare.None; any
 * failure during setup surfaces as an IOException.
 */
using System;
using System.IO;
namespace Ldap.Scripts
{
    internal sealed class FileWriter2 : WriterBase
    {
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
                R = FileStreams.U(path, (append ? FileMode.Append : FileMode.Create), FileAccess.Write, share);
            }
            catch (Exception ex)
            {
                // The original exception stays as the inner exception, so callers handle one type
                // without losing the cause.
                throw new IOException(ex.Message, ex);
            }
        }
    }
}
