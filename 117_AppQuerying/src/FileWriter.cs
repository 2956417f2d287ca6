/*
 * Constructor overloads default to create mode and FileShare.None, passing path, mode, write
 * access and sharing to FileStreams.Y.
 */
using System;
using System.IO;

namespace App.Querying {
    internal sealed class FileWriter : WriterBase {
        internal FileWriter(string path) : this(path, false) { }
        internal FileWriter(string path, bool append) : this(path, append, FileShare.None) { }
        internal FileWriter(string path, bool append, FileShare fileShare) {
            try {
                r = FileStreams.Y(path, (append ? FileMode.Append : FileMode.Create), FileAccess.Write, fileShare);
            } catch (Exception ex) {
                // Any exception, whatever its type, surfaces as IOException, keeping the original
                // as its inner exception.
                throw new IOException(ex.Message, ex);
            }
        }
    }
}
