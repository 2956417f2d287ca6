/*
 * Opens a file for writing through ConfigFile.Open and stores it as the inner stream, reporting
 * any failure as an IOException.
 */
using System;

namespace QueryEngine {
    internal sealed class FileWriterStream : ByteStreamBase {
        internal FileWriterStream(ConfigFile file) : this(file.GetPath(), false) {
        }

        internal FileWriterStream(string path) : this(path, false) {
        }

        /// <summary>
        /// The shorter constructors truncate the file and deny other handles any shared access.
        /// </summary>
        internal FileWriterStream(string path, bool append) : this(path, append, System.IO.FileShare.None) {
        }

        internal FileWriterStream(string path, bool append, System.IO.FileShare share) {
            try {
                innerStream = ConfigFile.Open(path, append ? System.IO.FileMode.Append : System.IO.FileMode.Create, System.IO.FileAccess.Write, share);
            } catch (System.Exception e) {
                // Keeps the original exception as the inner one.
                throw new System.IO.IOException(e.Message, e);
            }
        }
    }
}
