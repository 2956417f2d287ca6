/*
 * Opens a file for writing and stores the stream as the wrapper's InnerStream; shorter
 * constructors chain down, defaulting to overwrite and no sharing.
 */
using System;
using System.IO;

namespace lanmeTia
{
    internal sealed class FileOutputStream : StreamWrapper
    {
        internal FileOutputStream(FilePath path)
            : this(path.GetFullPath(), false)
        {
        }

        internal FileOutputStream(string path)
            : this(path, false)
        {
        }

        internal FileOutputStream(string path, bool append)
            : this(path, append, FileShare.None)
        {
        }

        internal FileOutputStream(string path, bool append, FileShare share)
        {
            try
            {
                // Append writes at the end; otherwise Create truncates any existing file.
                InnerStream = FilePath.OpenFile(path, (append ? FileMode.Append : FileMode.Create), FileAccess.Write, share);
            }
            catch (Exception ex)
            {
                // Every failure surfaces as IOException, keeping the original message and inner
                // exception.
                throw new IOException(ex.Message, ex);
            }
        }
    }
}
