/*
 * Passes the path, Append or Create mode, write access and a sharing setting to FileOpener.E and
 * keeps its result in the inherited C; the shorter constructors default to creating with no
 * sharing.
 */
using System;
using System.Data.Common;
using System.IO;
using System.Windows.Forms;

namespace DataAccess {
    sealed class FileWriter : FileStreamHolder {
        internal FileWriter(string path)
            : this(path, false) {
        }
        internal FileWriter(string path, bool append)
            : this(path, append, FileShare.None) {
        }
        internal FileWriter(string path, bool append, FileShare share) {
            try {
                C = FileOpener.E(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
            } catch (Exception ex) {
                // Any exception, even an IOException, is wrapped in a new IOException with the
                // same message and the original as inner exception, so callers need catch only one
                // type.
                throw new IOException(ex.Message, ex);
            }
        }
    }
}
