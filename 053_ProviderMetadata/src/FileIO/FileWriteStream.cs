/*
 * Opens a file for writing as the inner stream of a StreamBase; the shorter constructors chain
 * down, defaulting to overwrite and no sharing.
 */
using System;

namespace FileIO {
    internal sealed class FileWriteStream : StreamBase {
        internal FileWriteStream(string path) : this(path, false) {
        }

        internal FileWriteStream(string path, bool append) : this(path, append, System.IO.FileShare.None) {
        }

        internal FileWriteStream(string path, bool append, System.IO.FileShare share) {
            try {
                // Append writes after existing content, while Create truncates an existing file or
                // makes a new one.
                innerStream = FileHelper.Open(path, append ? System.IO.FileMode.Append : System.IO.FileMode.Create, System.IO.FileAccess.Write, share);
            } catch (Exception ex) {
                // Any failure, whatever its type, reaches callers as an IOException that wraps the
                // original.
                throw new System.IO.IOException(ex.Message, ex);
            }
        }
    }
}
