/*
 * Opens a file for writing; the shorter constructors chain down to the last one, defaulting to
 * overwrite (FileMode.Create) with FileShare.None.
 */
using System;
using System.IO;

internal sealed class FileWriter : FileWriterBase {
    internal FileWriter(FileTarget target) : this(target.S(), false) {
    }
    internal FileWriter(string path) : this(path, false) {
    }
    internal FileWriter(string path, bool append) : this(path, append, FileShare.None) {
    }
    internal FileWriter(string path, bool append, FileShare share) {
        try {
            n = FileTarget.e(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
        } catch (Exception ex) {
            // Every failure is rethrown as IOException, keeping the original message and exception
            // as inner.
            throw new IOException(ex.Message, ex);
        }
    }
}
