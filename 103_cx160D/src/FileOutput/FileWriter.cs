/*
 * Opens a file for writing and keeps the stream as the inherited OutputStream; the shorter
 * constructors chain to the four-argument one, defaulting to overwrite mode and no sharing.
 */
namespace FileOutput {
    internal sealed class FileWriter : WriterBase {
        internal FileWriter(FileStreamFactory factory) : this(factory.GetPath(), false) {
        }
        internal FileWriter(string path) : this(path, false) {
        }
        internal FileWriter(string path, bool append) : this(path, append, System.IO.FileShare.None) {
        }
        internal FileWriter(string path, bool append, System.IO.FileShare share) {
            try {
                OutputStream = FileStreamFactory.Open(path, append ? System.IO.FileMode.Append : System.IO.FileMode.Create, System.IO.FileAccess.Write, share);
            } catch (System.Exception ex) {
                // Any failure while opening is rethrown as an IOException that keeps the original
                // exception as its inner exception.
                throw new System.IO.IOException(ex.Message, ex);
            }
        }
    }
}
