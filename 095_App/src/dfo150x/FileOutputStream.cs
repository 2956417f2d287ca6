/*
 * Opens a file for writing, with shorter constructors defaulting to overwrite mode and no sharing.
 */
using System;
using System.IO;

namespace dfo150x {
    internal sealed class FileOutputStream : qMZ {
        internal FileOutputStream(string path) : this(path, false) {
        }

        internal FileOutputStream(string path, bool append) : this(path, append, FileShare.None) {
        }

        internal FileOutputStream(string path, bool append, FileShare share) {
            try {
                // Append mode keeps existing content, while Create truncates it.
                this.r = qjN.I(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
            }
            catch (Exception ex) {
                // Every failure surfaces as IOException wrapping the original.
                throw new IOException(ex.Message, ex);
            }
        }
    }
}
