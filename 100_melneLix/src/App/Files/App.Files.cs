/*
 * Picks a write mode and sharing for a path and hands them to FileOpener, turning any failure into
 * an IOException.
 */
using System;
using System.IO;

namespace App.Files {
    internal sealed class SafeFileWriter : FileStreamBase {
        /// <summary>
        /// Passing false selects FileMode.Create rather than Append.
        /// </summary>
        internal SafeFileWriter(string path) : this(path, false) {
        }
        /// <summary>
        /// Without a share argument, FileShare.None is used.
        /// </summary>
        internal SafeFileWriter(string path, bool append) : this(path, append, System.IO.FileShare.None) {
        }
        internal SafeFileWriter(string path, bool append, System.IO.FileShare share) {
            try {
                q = FileOpener.i(path, append ? System.IO.FileMode.Append : System.IO.FileMode.Create, System.IO.FileAccess.Write, share);
            } catch (Exception e) {
                // Every exception type becomes an IOException that keeps the original message and
                // sets it as the inner exception.
                throw new IOException(e.Message, e);
            }
        }
    }
}
