/*
 * Opens a file for writing through chained constructors and reports any failure to open it as an
 * IOException.
 */
namespace cos160W;
using System;
using System.IO;

internal sealed class FileOutputWriter : cJc
{
    internal FileOutputWriter(string path) : this(path, false) {}
    internal FileOutputWriter(string path, bool append) : this(path, append, FileShare.None) {}
    /// <summary>
    /// The shorter constructors pass false and FileShare.None, so by default FileMode.Create
    /// overwrites the file, while append true selects FileMode.Append.
    /// </summary>
    internal FileOutputWriter(string path, bool append, FileShare share)
    {
        // Any exception is rethrown as an IOException that keeps the original as its inner
        // exception.
        try
        {
            j = cAS.Y(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
        }
        catch (Exception error) {throw new IOException(error.Message, error);}
    }
}
