using System;
using System.IO;

namespace soltabex
{
    /// <summary>
    /// Output file
    /// </summary>
    internal sealed class OutputFileStream : HOO
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OutputFileStream"/> class.
        /// </summary>
        /// <param name="path">Filepath</param>
        internal OutputFileStream(string path) : this(path, false)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OutputFileStream"/> class.
        /// </summary>
        /// <param name="path">Filepath</param>
        /// <param name="append">Auto-add new data</param>
        internal OutputFileStream(string path, bool append) : this(path, append, FileShare.None)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OutputFileStream"/> class.
        /// </summary>
        /// <param name="path">Filepath</param>
        /// <param name="append">Auto-add new data</param>
        /// <param name="share">Sharing mode for this instance</param>
        internal OutputFileStream(string path, bool append, FileShare share)
        {
            try
            {
                // Append keeps the existing contents and writes at the end, and works only with
                // write-only access; Create replaces any existing file.
                this.G = HTB.y(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
            }
            catch (Exception ex)
            {
                // Every open failure, including bad-argument errors, reaches callers as an
                // IOException with the same message and the original as the inner exception.
                throw new IOException(ex.Message, ex);
            }
        }
    }
}
