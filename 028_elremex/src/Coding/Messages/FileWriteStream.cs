/*
 * Write-only file stream whose constructors choose FileMode.Append or FileMode.Create from a flag
 * and rethrow any opening failure as an IOException that keeps the original exception as inner.
 */
using System.IO;

namespace Coding.Messages {
    internal sealed class FileWriteStream : FileStreamBase {
        /// <summary>
        /// Uses Create rather than Append mode.
        /// </summary>
        internal FileWriteStream(string path)
            : this(path, false)
        { }

        /// <summary>
        /// Share mode defaults to FileShare.None.
        /// </summary>
        internal FileWriteStream(string path, bool append) :
            this(path, append, FileShare.None)
        { }

        internal FileWriteStream(string path, bool append, FileShare share)
        {
            try {
                this.f =
                    FileOpener.B(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
            }

            catch (System.Exception ex)
            {
                throw new System.IO.IOException(ex.Message, ex);
            }
        }
    }
}
