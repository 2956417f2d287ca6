/*
 * Opens a file for writing as the inner stream, with the shorter constructors filling in defaults
 * and chaining down to the four-argument one.
 */
#pragma warning disable
namespace App.FileWriting {
    internal sealed class FileWriter : StreamBase {
        internal FileWriter(FileTarget target) : this(target.GetFullPath(), false) {
        }
        internal FileWriter(string path) : this(path, false) {
        }
        internal FileWriter(string path, bool append) : this(path, append, System.IO.FileShare.None) {
        }
        internal FileWriter(string path, bool append, System.IO.FileShare share) {
            try {
                // Append keeps existing content; otherwise Create starts the file empty.
                InnerStream = FileTarget.Open(path, append ? System.IO.FileMode.Append : System.IO.FileMode.Create, System.IO.FileAccess.Write, share);
            } catch (System.Exception ex) {
                // Any failure is rethrown as IOException, keeping the original as inner exception.
                throw new System.IO.IOException(ex.Message, ex);
            }
        }
    }
}
