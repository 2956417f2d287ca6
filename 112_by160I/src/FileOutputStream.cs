/*
 * Opens a file for writing, either overwriting or appending; the shorter constructors default to
 * overwriting with no sharing.
 */
using System;
using by160I;

namespace by160I {
    sealed internal class FileOutputStream : Ear {
        internal FileOutputStream(string path) : this(path, false) {
        }
        internal FileOutputStream(string path, bool append) : this(path, append, System.IO.FileShare.None) {
        }
        internal FileOutputStream(string path, bool append, System.IO.FileShare share) {
            try {
                // When append is false, FileMode.Create overwrites any existing file.
                bip = EXD.e(path, (append ? System.IO.FileMode.Append : System.IO.FileMode.Create), System.IO.FileAccess.Write, share);
            } catch (Exception e) {
                // Any failure is rethrown as an IOException that keeps the original message and
                // wraps the caught exception.
                throw new System.IO.IOException(e.Message, e);
            }
        }
    }
}
