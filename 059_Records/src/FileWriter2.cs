/*
 * Opens a file for writing, either replacing or appending to its contents, with caller-chosen
 * sharing, and turns any failure during opening into an IOException.
 */
namespace Records {
    using System;
    using System.IO;

    internal sealed class FileWriter2 : FileWriterBase {

        internal FileWriter2(string path) : this(path, false) {
        }

        internal FileWriter2(string path, bool append) : this(path, append, FileShare.None) {
        }

        internal FileWriter2(string path, bool append, FileShare share) {
            try {
                this.K = FileStreamFactory2.q(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
            }
            catch (Exception e) {
                // Every exception type is rewrapped with its message kept and the original as
                // inner exception, so callers need to catch only IOException.
                throw new IOException(e.Message, e);
            }
        }
    }
}
