/*
 * Opens a file for writing, appending or recreating it, and stores the stream in the inherited
 * field s; the shorter constructors default to create mode and no sharing.
 */
namespace Components {
    internal sealed class FileWriter : StreamWrapper {
        internal FileWriter(string path) : this(path, false) {
        }
        internal FileWriter(string path, bool append) : this(path, append, System.IO.FileShare.None) {
        }
        internal FileWriter(string path, bool append, System.IO.FileShare share) {
            try {
                s = FileOpener2.T(path, append ? System.IO.FileMode.Append : System.IO.FileMode.Create, System.IO.FileAccess.Write, share);
            } catch (System.Exception ex) {
                // Any failure is rethrown as an IOException, keeping the original as its inner
                // exception.
                throw new System.IO.IOException(ex.Message, ex);
            }
        }
    }
}
