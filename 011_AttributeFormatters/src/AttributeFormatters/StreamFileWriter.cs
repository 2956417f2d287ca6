/*
 * Opens a file for writing, either emptying it or appending to it, and turns any failure while
 * opening into an IOException.
 */
namespace AttributeFormatters
{
    using System;
    using System.IO;

    sealed class StreamFileWriter : FileStreamBase
    {
        internal StreamFileWriter(String mrsys) : this(mrsys, false)
        {
        }

        internal StreamFileWriter(String mrsys, bool append) : this(mrsys, append, FileShare.None)
        {
        }

        internal StreamFileWriter(String mrsys, bool append, FileShare share)
        {
            try
            {
                // With append set, FileMode.Append writes after existing content; otherwise
                // FileMode.Create truncates the file or creates it.
                this.bgq = FileOpener.e(mrsys, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
            }
            catch (Exception e)
            {
                // The original exception stays reachable as the inner exception.
                throw new IOException(e.Message, e);
            }
        }
    }
}
