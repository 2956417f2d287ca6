/*
 * Opens a file for writing, with Create to start it fresh or Append to extend it, through chained
 * constructors that fill in defaults.
 */
using System;
using System.IO;

namespace rzo150a {
    internal sealed class FileOutputStream : qcY {
        internal FileOutputStream(string path) : this(path, false) {
        }

        internal FileOutputStream(string path, bool append) : this(path, append, FileShare.None) {
        }

        internal FileOutputStream(string path, bool append, FileShare share) {
            try {
                g = qxp.O(path, 
                    append ? FileMode.Append : FileMode.Create,
                    FileAccess.Write,
                    share);
            } catch (Exception e) {
                // Any failure while opening is rethrown as IOException, keeping the original
                // message and exception.
                throw new IOException(e.Message, e);
            }
        }
    }
}
