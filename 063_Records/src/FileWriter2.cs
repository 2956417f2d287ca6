/*
 * Opens a file for writing through FileOpener.K and stores the result in the inherited field k;
 * shorter constructors default to overwriting with no sharing, and any opening failure becomes an
 * IOException.
 */
using System;
using System.IO;

namespace Records {
    internal sealed class FileWriter2 : WriteStreamBase {
        internal FileWriter2(string path)
            : this(path, false) {
        }

        internal FileWriter2(string path, bool append)
            : this(path, append, FileShare.None) {
        }

        internal FileWriter2(string path, bool append, FileShare share) {
            try {
                // With append false, FileMode.Create truncates an existing file rather than adding
                // to it.
                k = FileOpener.K(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
            } catch (Exception e) {
                throw new IOException(e.Message, e);
            }
        }
    }
}
