/*
 * Opens a file for writing through chained constructors, which default to overwriting with no
 * sharing, and reports any failure to open as an IOException.
 */
namespace aldetor {
    internal sealed class FileOutputStream : Lor {
        internal FileOutputStream(string path) : this(path, false) {
        }
        internal FileOutputStream(string path, bool append) : this(path, append, System.IO.FileShare.None) {
        }
        internal FileOutputStream(string path, bool append, System.IO.FileShare share) {
            try {
                // When append is true, FileMode.Append is passed; otherwise FileMode.Create is
                // passed.
                u = LbI.J(path, append ? System.IO.FileMode.Append : System.IO.FileMode.Create, System.IO.FileAccess.Write, share);
            } catch (System.Exception exception) {
                // The original exception becomes the inner exception, and its message is kept.
                throw new System.IO.IOException(exception.Message, exception);
            }
        }
    }
}
