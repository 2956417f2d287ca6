/*
 * Chained constructors open a path for write access, defaulting to no append and FileShare.None,
 * and turn any failure while opening into an IOException.
 */
namespace rfo150L {
    using System.IO;

    internal sealed class FileOutputStream : luv {
        internal FileOutputStream(string path) : this(path, false) { }

        internal FileOutputStream(string path, bool append) : this(path, append, FileShare.None) { }

        internal FileOutputStream(string path, bool append, FileShare share) {
            try {
                this.w = lgD.g(path, append ? System.IO.FileMode.Append : System.IO.FileMode.Create, System.IO.FileAccess.Write, share);
            }
            catch (System.Exception ex) {
                // The original exception is kept as the inner exception, so its type and stack
                // trace survive.
                throw new IOException(ex.Message, ex);
            }
        }
    }
}
