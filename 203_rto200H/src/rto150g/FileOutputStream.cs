/*
 * Opens a path for writing, either appending or creating anew, and stores what EOB.r returns in k,
 * so that callers see only IOException on failure.
 */
using System;
using System.IO;

namespace rto150g
{
    internal sealed class FileOutputStream : EnV
    {
        internal FileOutputStream(string path) : this(path, false)
        {
        }

        /// <summary>
        /// With no share mode given, FileShare.None is passed on.
        /// </summary>
        internal FileOutputStream(string path, bool append) : this(path, append, FileShare.None)
        {
        }

        internal FileOutputStream(string path, bool append, FileShare share)
        {
            try
            {
                this.k = EOB.r(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
            }
            catch (Exception e)
            {
                // Every exception, even an IOException, is wrapped in a new IOException that keeps
                // the original as InnerException.
                throw new IOException(e.Message, e);
            }
        }
    }
}
