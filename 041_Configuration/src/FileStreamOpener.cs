/*
 * Chained constructors default to append false and FileShare.None, pass write access to
 * FileOpenHelper.m, and rethrow any failure as IOException.
 */
namespace Configuration {
    internal sealed class FileStreamOpener : StreamWrapperBase {
        internal FileStreamOpener(string path) : this(path, false) {
        }
        internal FileStreamOpener(string path, bool append) : this(path, append, System.IO.FileShare.None) {
        }
        internal FileStreamOpener(string path, bool append, System.IO.FileShare share) {
            try {
                // False picks FileMode.Create, which truncates an existing file instead of adding
                // to it.
                this.m = FileOpenHelper.m(path, append ? System.IO.FileMode.Append : System.IO.FileMode.Create, System.IO.FileAccess.Write, share);
            } catch (System.Exception e) {
                // Keeps the original exception as InnerException, so its cause and stack are
                // preserved.
                throw new System.IO.IOException(e.Message, e);
            }
        }
    }
}
