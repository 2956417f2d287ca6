/*
 * Opens a file for writing via Ahm.j and stores the result in r, asking for Create mode by
 * default, Append when requested, and FileShare.None unless another share mode is given.
 */
namespace valritec {
    internal sealed class FileOutputStream : AiV {
        internal FileOutputStream(string path) : this(path, false) {
        }
        internal FileOutputStream(string path, bool append) : this(path, append, System.IO.FileShare.None) {
        }
        internal FileOutputStream(string path, bool append, System.IO.FileShare share) {
            try {
                r = Ahm.j(path, append ? System.IO.FileMode.Append : System.IO.FileMode.Create, System.IO.FileAccess.Write, share);
            } catch (System.Exception ex) {
                // Any exception from opening is rethrown as an IOException with the same message,
                // keeping the original as the inner exception.
                throw new System.IO.IOException(ex.Message, ex);
            }
        }
    }
}
