/*
 * Opens a file for writing, appending or truncating, and keeps what PathHelper.X returns in o; the
 * shorter constructors default to overwrite mode with no sharing.
 */
namespace SapConnector {
    internal sealed class FileWriter : StreamWrapperBase {
        internal FileWriter(string path) : this(path, false) {
        }
        internal FileWriter(string path, bool append) : this(path, append, System.IO.FileShare.None) {
        }
        internal FileWriter(string path, bool append, System.IO.FileShare share) {
            try {
                o = PathHelper.X(path, append ? System.IO.FileMode.Append : System.IO.FileMode.Create, System.IO.FileAccess.Write, share);
            } catch (System.Exception ex) {
                // Every failure is rethrown as an IOException keeping the original message and
                // inner exception.
                throw new System.IO.IOException(ex.Message, ex);
            }
        }
    }
}
