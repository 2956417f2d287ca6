/*
 * Opens a path for writing through FileOpener.U, creating or truncating the file unless append is
 * requested, and stores the result in the inherited field n.
 */
using IO = System.IO;
namespace SalesforceConnector {
    internal sealed class FileWriter : StreamWrapper {
        internal FileWriter(FileOpener file) : this(file.S(), false) {}
        internal FileWriter(string path) : this(path, false) {}
        internal FileWriter(string path, bool append) : this(path, append, IO::FileShare.None) {}
        internal FileWriter(string path, bool append, IO::FileShare share) {
            try {
                n = FileOpener.U(path, append ? IO::FileMode.Append : IO::FileMode.Create, IO::FileAccess.Write, share);
            } catch (System.Exception ex) {
                // Any exception from the open is rethrown as an IOException with the same message,
                // keeping the original as the inner exception.
                throw new IO::IOException(ex.Message, ex);
            }
        }
    }
}
