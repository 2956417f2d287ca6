/*
 * Opens a file for writing through chained constructors that default to overwriting with no
 * sharing, and keeps the resulting writer.
 */
using System;
using System.IO;

namespace Records
{
    internal sealed class FileWriter2 : IFileStream
    {
        internal FileWriter2(string fileName) : this(fileName, false)
        {
        }

        internal FileWriter2(string fileName, bool appendMode) : this(fileName, appendMode, System.IO.FileShare.None)
        {
        }

        internal FileWriter2(string fileName, bool appendMode, FileShare fileShare)
        {
            try
            {
                // Append keeps existing content, while Create truncates or creates the file.
                this.streamWriter = PathSeparator.GetStreamWriter(fileName, appendMode ? FileMode.Append : FileMode.Create, FileAccess.Write, fileShare);
            }
            catch (Exception ex)
            {
                // Any failure surfaces as IOException, keeping the original message and exception.
                throw new IOException(ex.Message, ex);
            }
        }
    }
}
