/*
 * Opens a file for writing, defaulting to overwriting it with no sharing, and reports any failure
 * to open as an IOException.
 */
namespace dno150V {
    internal sealed class FileWriteStream : psh {
        internal FileWriteStream(string path) : this(path, false) {
        }
        internal FileWriteStream(string path, bool append) : this(path, append, System.IO.FileShare.None) {
        }
        internal FileWriteStream(string path, bool append, System.IO.FileShare share) {
            try {
                // Append adds to existing content, while Create empties an existing file first.
                H = prw.j(path, append ? System.IO.FileMode.Append : System.IO.FileMode.Create, System.IO.FileAccess.Write, share);
            } catch (System.Exception ex) {
                // The original exception is kept as the inner exception.
                throw new System.IO.IOException(ex.Message, ex);
            }
        }
    }
}
