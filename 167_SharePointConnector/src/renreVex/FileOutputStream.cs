/*
 * Opens a file for writing as this stream's base stream; the shorter constructors chain down to
 * the one that picks the file mode and sharing.
 */
using System;
using System.IO;

namespace renreVex
{
    internal sealed class FileOutputStream : OutputStream
    {
        #region Constructors
        internal FileOutputStream(FilePath path)
            : this(path.GetPath(), false)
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
                // With append true, writes go after existing content; otherwise Create truncates
                // or creates the file.
                BaseStream = FilePath.Open(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
            }
            catch (Exception ex)
            {
                // Any failure is rethrown as IOException with the original inner.
                throw new System.IO.IOException(ex.Message, ex);
            }
        }
        #endregion
    }
}
