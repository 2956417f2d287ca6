/*
 * Opens a file for writing as this stream's Stream, replacing its contents unless append is set,
 * and denies sharing by default.
 */
using System;
using System.IO;

namespace Coding.Messages {
    internal sealed class FileWriter : FileStreamBase {
        internal FileWriter(string path) : this(path, false) {
        }

        internal FileWriter(string path, bool append) : this(path, append, FileShare.None) {
        }

        internal FileWriter(string path, bool append, FileShare share) {
            try {
                Stream = FileOpener.Open(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
            } catch (Exception ex) {
                // Any failure while opening surfaces as IOException, keeping the original message
                // and exception.
                throw new IOException(ex.Message, ex);
            }
        }
    }
}
