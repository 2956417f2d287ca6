/*
 * Opens a file for writing, in append or create mode with a chosen sharing level, and stores the
 * result in N; any failure while opening comes out as an IOException.
 */
namespace App.Records
{
    using System;
    using System.IO;

    sealed class FileWriter: StreamWriterBase
    {
                        internal FileWriter(string path) : this(path, false)
        {
        }

                    /// <summary>
                    /// Defaults to FileShare.None, so other handles are refused while this one is
                    /// open.
                    /// </summary>
                    internal FileWriter(string path, bool append) : this(path, append, System.IO.FileShare.None)
        {
        }

    internal FileWriter(string path, bool append, System.IO.FileShare share)
        {
            try
            {
                // append false uses FileMode.Create, which truncates an existing file.
                this.N = FileOpener.r(path, (append ? System.IO.FileMode.Append : System.IO.FileMode.Create), System.IO.FileAccess.Write, share);
            }
            catch(System.Exception ex)
            {
                // The original exception is kept as the inner exception and its message is reused.
                throw new System.IO.IOException(ex.Message, ex);
            }
        }
    }

    internal sealed class TaggedWriter: NamedWriterBase
    {
	    public TaggedWriter(int id, string name) : base(id, name)
        {
        }
    }
}
