/*
 * Opens a file for writing and assigns the stream to the base class, asking for Append mode when
 * append is true and Create otherwise, with no file sharing by default.
 */
namespace App.Labels {

    internal sealed class FileWriter : StreamWriterBase {
        internal FileWriter(string path) : this(path, false) {
        }
        internal FileWriter(string path, bool append) : this(path, append, System.IO.FileShare.None) {
        }
        internal FileWriter(string path, bool append, System.IO.FileShare share) {
            try {
                Stream = FileStreamOpener.Open(path, append ? System.IO.FileMode.Append : System.IO.FileMode.Create, System.IO.FileAccess.Write, share);
            } catch (System.Exception ex) {
                // Every opening failure, whatever its type, is rethrown as an IOException that
                // keeps the original message and the original exception as its inner exception.
                throw new System.IO.IOException(ex.Message, ex);
            }
        }
    }
}
