/*
 * Opens a file for writing, either creating or appending, and turns any failure from the opening
 * call into an IOException.
 */
namespace cao220w {
    internal sealed class FileWriteStream : gnC {
        internal FileWriteStream(string path) : this(path, false) {
        }
        internal FileWriteStream(string path, bool append) : this(path, append, System.IO.FileShare.None) {
        }
        internal FileWriteStream(string path, bool append, System.IO.FileShare share) {
            try {
                // With append set this uses FileMode.Append, otherwise FileMode.Create.
                M = gZg.q(path, append ? System.IO.FileMode.Append : System.IO.FileMode.Create, System.IO.FileAccess.Write, share);
            } catch (System.Exception e) {
                // Any exception, even an IOException, is wrapped in a new IOException that keeps
                // the original message and inner exception.
                throw new System.IO.IOException(e.Message, e);
            }
        }
    }
}
