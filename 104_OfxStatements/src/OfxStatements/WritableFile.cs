/*
 * Opens a file for writing through FileFactory, appending or recreating it, and rethrows any
 * failure as an IOException; the shorter constructors default to no append and no sharing.
 */
using System;
using System.IO;
namespace OfxStatements
{
    internal sealed class WritableFile : FileStreamBase
    {
        internal WritableFile(string filename)
            : this(filename, false)
        { }

        /// <summary>
        /// FileShare.None keeps other handles from opening the file while this one is open.
        /// </summary>
        internal WritableFile(string filename, bool append)
            : this(filename, append, FileShare.None)
        { }

        internal WritableFile(string filename, bool append, FileShare share)
        {
            try
            {
                stream = FileFactory.Open(filename,
                    append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
            }
            catch (Exception ex)
            {
                // Every exception, even an IOException, is rewrapped with the same message and
                // kept as InnerException.
                throw new IOException(ex.Message, ex);
            }
        }
    }
}
