/*
 * Opens the path for writing and stores the stream in Stream, passing Append when append is true,
 * otherwise Create, with FileShare.None unless a share mode is given.
 */
using System;
using System.IO;

namespace AdoOperations {
    internal sealed class SafeFileWriter2 : WriterBase {
        internal SafeFileWriter2(string path) : this(path, false) {
        }

        internal SafeFileWriter2(string path, bool append) : this(path, append, FileShare.None) {
        }

        internal SafeFileWriter2(string path, bool append, FileShare share) {
            try {
                Stream = FileOpener.Open(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
            } catch (Exception ex) {
                // Wraps every failure from opening as an IOException that keeps the message and
                // holds the original as its inner exception, so callers need to catch only one
                // type.
                throw new IOException(ex.Message, ex);
            }
        }
    }
}
