/*
 * Constructors that choose a file mode from an append flag and rethrow any failure as an
 * IOException; the shorter overloads default to replacing the file and sharing nothing.
 */
using System;
using System.IO;
namespace App.Items
{
    internal sealed class FileWriter : FileStreamBase
    {
        internal FileWriter(FileTarget target)
            : this(target.e(), false)
        {
        }

        internal FileWriter(string path) : this(path, false)
        {
        }

        internal FileWriter(string path, bool append) : this(path, append, FileShare.None)
        {
        }

        internal FileWriter(string path, bool append, FileShare share)
        {
            try
            {
                o = FileTarget.s(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
                return;
            }
            catch (Exception ex)
            {
                // The original exception stays as InnerException, so failures of any type reach
                // callers as one IOException.
                throw new System.IO.IOException(ex.Message, ex);
            }
        }
    }
}
