/*
 * Constructors chain down to one taking path, append flag and sharing, defaulting to overwrite
 * with no sharing; any exception raised while opening is rethrown as an IOException.
 */
using System;
using System.IO;

namespace App.FileIO
{
    internal sealed class FileWriter2 : WriterBase
    {
        internal FileWriter2(string path)
            : this(path, false)
        {
        }

        internal FileWriter2(string path, bool append)
            : this(path, append, FileShare.None)
        {
        }

        internal FileWriter2(string path, bool append, FileShare share)
        {
            try
            {
                // Create truncates an existing file, while Append keeps its contents and writes at
                // the end.
                B = FileOpener2.o(path, (append ? FileMode.Append : FileMode.Create), FileAccess.Write, share);
            }
            catch (Exception ex)
            {
                // Callers catch one exception type, and the original stays available as the inner
                // exception.
                throw new IOException(ex.Message, ex);
            }
        }
    }
}
