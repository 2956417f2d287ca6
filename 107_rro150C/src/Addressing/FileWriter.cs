/*
 * Opens a file for writing through FileOpener2 and stores it as BaseStream, rethrowing any failure
 * as an IOException.
 */
using Addressing;

namespace Addressing {
    internal sealed class FileWriter : StreamBase {
        internal FileWriter(string path) : this(path, false) {
        }
        internal FileWriter(string path, bool append) : this(path, append, System.IO.FileShare.None) {
        }
        internal FileWriter(string path, bool append, System.IO.FileShare share) {
            try {
                // Append keeps the existing content and writes at its end; otherwise Create starts
                // the file empty.
                this.BaseStream = FileOpener2.Open(path, append ? System.IO.FileMode.Append : System.IO.FileMode.Create, System.IO.FileAccess.Write, share);
            } catch (System.Exception e) {
                // The message is kept and the original exception stays available as the inner
                // exception.
                throw new System.IO.IOException(e.Message, e);
            }
        }
    }
}
