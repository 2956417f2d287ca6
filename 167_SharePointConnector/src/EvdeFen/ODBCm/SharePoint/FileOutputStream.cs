/*
 * Opens a file for writing and keeps the stream in the inherited Inner; the shorter constructors
 * default to overwriting and FileShare.None.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace EvdeFen.ODBCm.SharePoint {
    internal sealed class FileOutputStream : OutputStreamBase {
        internal FileOutputStream(String path) : this(path, false) {
        }

        internal FileOutputStream(String path, bool append)
            : this(path, append, System.IO.FileShare.None) {
        }

        internal FileOutputStream(String path, bool append, System.IO.FileShare share) {

            try {
                // Append keeps existing content, while Create truncates or creates the file.
                this.Inner = FileUtil.Open(path, append ? System.IO.FileMode.Append : System.IO.FileMode.Create, System.IO.FileAccess.Write, share);
            }
            catch (Exception ex) {
                // Callers see every failure as an IOException, with the original error kept as its
                // inner exception.
                throw new System.IO.IOException(ex.Message, ex);
            }
        }
    }
}
