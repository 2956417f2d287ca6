/*
 * Opens a file for writing through FileOpener, storing the stream in the inherited field; shorter
 * constructors default to overwriting with no sharing.
 */
using System;
using System.IO;

namespace App.Records {
    internal sealed class FileWriter2 : WriteStreamBase {
        internal FileWriter2(string path) : this(path, false) {
        }
        internal FileWriter2(string path, bool append) : this(path, append, FileShare.None) {
        }
        internal FileWriter2(string path, bool append, FileShare share) {
            try {
                // Append adds to the file's end; otherwise Create empties an existing file.
                this.stream = FileOpener.Open(
                    path,
                    append ? FileMode.Append : FileMode.Create,
                    FileAccess.Write, share
                );
            }
            catch (Exception err) {
                // Any failure is rethrown as an IOException, keeping the original as the inner
                // exception.
                throw new IOException(err.Message, err);
            }
        }
    }
}
