/*
 * Exposes a write-only file, opened through FileHelper.Open, as an output stream; the shorter
 * constructors default to overwriting and no sharing.
 */
namespace SelneVio.IO {
    internal sealed class FileOutputStream : OutputStreamBase {
        internal FileOutputStream(string path) : this(path, false) {
        }
        internal FileOutputStream(string path, bool append) : this(path, append, System.IO.FileShare.None) {
        }
        internal FileOutputStream(string path, bool append, System.IO.FileShare share) {
            try {
                // Append writes after existing content; Create truncates an existing file.
                Stream = FileHelper.Open(path, append ? System.IO.FileMode.Append : System.IO.FileMode.Create, System.IO.FileAccess.Write, share);
            } catch (System.Exception ex) {
                // Every opening failure surfaces as IOException, with the original kept as the
                // inner exception.
                throw new System.IO.IOException(ex.Message, ex);
            }
        }
    }
}
