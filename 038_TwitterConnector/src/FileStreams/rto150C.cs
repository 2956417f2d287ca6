/*
 * Opens a file for writing, either replacing it or appending, and rethrows any open failure as an
 * IOException; also declares a status exception that passes a numeric code and message to its
 * base.
 */
using System;
using System.IO;

namespace FileStreams {
    internal sealed class FileOutputStream : OutputStreamBase {
        #region Constructors & Finalizers
        internal FileOutputStream(string path)
            : this(path, false) {
        }

        internal FileOutputStream(string path, bool append)
            : this(path, append, FileShare.None) {
        }

        /// <summary>
        /// The two shorter constructors default to no appending and FileShare.None. Any exception
        /// from the open becomes an IOException that keeps the original as its inner exception.
        /// </summary>
        internal FileOutputStream(string path, bool append, FileShare share) {
            try {
                stream = FileHelper.Open(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
            }
            catch (Exception ex) {
                throw new IOException(ex.Message, ex);
            }
        }
        #endregion
    }
}

namespace FileStreams {
    internal class StatusException : StatusExceptionBase {

        public StatusException(int code, string message)
            : base(code, message) {
        }
    }
}
