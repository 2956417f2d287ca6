/*
 * Opens a file for writing through bLj.X and stores the result in N; every other constructor
 * chains into the three-argument string overload.
 */
using System;
using System.IO;

namespace djo220Y {

    internal sealed class FileOutputStream : PG {
        internal FileOutputStream(bLj file) : this(file.Xb(), false) {
        }
        internal FileOutputStream(bLj file, bool append) : this(file.XO(), append) {
        }
        internal FileOutputStream(string path) : this(path, false) {
        }
        internal FileOutputStream(string path, bool append) : this(path, append, System.IO.FileShare.None) {
        }
        internal FileOutputStream(string path, bool append, System.IO.FileShare share) {
            try {
                // append picks FileMode.Append, otherwise FileMode.Create, always with write-only
                // access.
                N = bLj.X(path, (append ? System.IO.FileMode.Append : System.IO.FileMode.Create), System.IO.FileAccess.Write, share);
            } catch (Exception ex) {
                // Any failure surfaces as IOException, keeping the original exception as inner.
                throw new IOException(ex.Message, ex);
            }
        }
    }
}
