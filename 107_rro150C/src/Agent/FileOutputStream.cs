/*
 * Opens a file for writing, truncating or appending, and keeps the handle in stream; the shorter
 * constructors default to overwrite and no sharing.
 */
using System;
using System.IO;

namespace Agent {
    internal sealed class FileOutputStream : OutputStream {
        internal FileOutputStream(string path) : this(path, false) {
        }

        internal FileOutputStream(string path, bool append) : this(path, append, FileShare.None) {
        }

        internal FileOutputStream(string path, bool append, FileShare share) {
            try {
                stream = FileHelper.Open(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
            } catch (Exception e) {
                // Any failure while opening is rethrown as an IOException, with the original as
                // its inner exception.
                throw new IOException(e.Message, e);
            }
        }
    }
}
