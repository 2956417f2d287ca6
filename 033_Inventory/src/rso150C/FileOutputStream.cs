/*
 * Passes a path, a create-or-append mode, write access and a share setting to JVV.g, keeps the
 * result in the inherited field r, and rethrows any failure as an IOException.
 */
using System;
using System.IO;

namespace rso150C {
    internal sealed class FileOutputStream : Jyi {
        internal FileOutputStream(string path)
            : this(path, false) {
        }

        /// <summary>
        /// Defaults to FileShare.None, so the file is not shared with other handles.
        /// </summary>
        internal FileOutputStream(string path, bool append)
            : this(path, append, FileShare.None) {
        }

        internal FileOutputStream(string path, bool append, FileShare share) {
            try {
                base.r = JVV.g(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
            } catch (Exception exception) {
                // The original exception is kept as the inner exception, so callers catching
                // IOException can still see the cause.
                throw new IOException(exception.Message, exception);
            }
        }
    }
}
