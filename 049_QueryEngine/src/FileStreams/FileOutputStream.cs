/*
 * Wraps a file opened for write access as this output stream's Stream, with every constructor
 * chaining to the last one; by default the file is neither appended to nor shared.
 */
using FileStreams;
using System;
using System.Resources;
namespace FileStreams
{
    sealed class FileOutputStream : OutputStreamBase
    {
        internal FileOutputStream(FileEntry file) : this(file.GetPath(), false)
        {
        }
        internal FileOutputStream(string path) : this(path, false)
        {
        }
        internal FileOutputStream(string path, bool append) : this(path, append, System.IO.FileShare.None) { }
        internal FileOutputStream(string path, bool append, System.IO.FileShare share)
        {
            // With append false, FileMode.Create is requested, so existing content is replaced.
            try { this.Stream = FileEntry.Open(path, append ? System.IO.FileMode.Append : System.IO.FileMode.Create, System.IO.FileAccess.Write, share); }
            catch (Exception e)
            {
                // Any exception type becomes an IOException that keeps the original message and
                // the original as its inner exception.
                throw new System.IO.IOException(e.Message, e);
            }
        }
    }
}
