/*
 * Opens a file for writing, either truncating it or appending to it, and turns any failure while
 * opening into an IOException.
 */
namespace rgo150p {
    internal sealed class FileOutputStream : hBo {
        internal FileOutputStream(string path) : this(path, false) {
        }
        internal FileOutputStream(string path, bool append) : this(path, append, System.IO.FileShare.None) {
        }
        internal FileOutputStream(string path, bool append, System.IO.FileShare share) {
            try {
                // With append set, writes go to the end of the file; otherwise Create replaces any
                // existing contents.
                this.k = hRx.N(path, append ? System.IO.FileMode.Append : System.IO.FileMode.Create, System.IO.FileAccess.Write, share);
            } catch (System.Exception e) {
                // The wrapper keeps the original message and inner exception.
                throw new System.IO.IOException(e.Message, e);
            }
        }
    }
}
