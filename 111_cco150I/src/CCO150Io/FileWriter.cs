/*
 * Opens a file for writing through FileStreamFactory into the inherited stream field, overwriting
 * by default (appending on request) and sharing nothing unless told otherwise.
 */
namespace CCO150Io {
    internal sealed class FileWriter : StreamWriterBase {
        internal FileWriter(string path) : this(path, false) {
        }
        internal FileWriter(string path, bool append) : this(path, append, System.IO.FileShare.None) {
        }
        internal FileWriter(string path, bool append, System.IO.FileShare share) {
            try {
                stream = FileStreamFactory.Open(path, append ? System.IO.FileMode.Append : System.IO.FileMode.Create, System.IO.FileAccess.Write, share);
            } catch (System.Exception ex) {
                // Every open failure, whatever its type, surfaces as an IOException with the same
                // message, keeping the original as the inner exception.
                throw new System.IO.IOException(ex.Message, ex);
            }
        }
    }
}
