/*
 * Passes the path to Ktz.V with write access, creating the file or appending, and no sharing
 * unless a share mode is given; any failure becomes an IOException.
 */
namespace dpp150Q {
    internal sealed class FileWriteStream : Kai {
        internal FileWriteStream(string path) : this(path, false) {
        }

        internal FileWriteStream(string path, bool append) : this(path, append, System.IO.FileShare.None) {
        }

        internal FileWriteStream(string path, bool append, System.IO.FileShare share) {
            try {
                T = Ktz.V(path, (append ? System.IO.FileMode.Append : System.IO.FileMode.Create), System.IO.FileAccess.Write, share);
            } catch (System.Exception e) {
                // The original message and exception are kept as the inner cause.
                throw new System.IO.IOException(e.Message, e);
            }
        }
    }
}
