/*
 * Opens a file for write-only access, appending or creating it, and stores Rzq.F's result in the
 * inherited Y; the shorter constructors default to no append and no sharing.
 */
namespace dds220R {
    internal sealed class FileOutputStream : RSW {

        internal FileOutputStream(string path) : this(path, false) { }

        internal FileOutputStream(string path, bool append) : this(path, append, System.IO.FileShare.None) { }

        internal FileOutputStream(string path, bool append, System.IO.FileShare share) {
            try {
                Y = Rzq.F(path, append ? System.IO.FileMode.Append : System.IO.FileMode.Create, System.IO.FileAccess.Write, share);
            } catch (System.Exception e) {
                // Any exception from opening the file surfaces as an IOException with the same
                // message, with the original kept as the inner exception.
                throw new System.IO.IOException(e.Message, e);
            }
        }
    }
}
