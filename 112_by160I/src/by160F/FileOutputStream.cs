namespace by160F {
    internal sealed class FileOutputStream : ThN {
        internal FileOutputStream(string path) : this(path, false) {
        }
        internal FileOutputStream(string path, bool append) : this(path, append, System.IO.FileShare.None) {
        }
        internal FileOutputStream(string path, bool append, System.IO.FileShare share) {
            try {
                X = TOp.I(path, append ? System.IO.FileMode.Append : System.IO.FileMode.Create, System.IO.FileAccess.Write, share);
            } catch (System.Exception e) {
                throw new System.IO.IOException(e.Message, e);
            }
        }
    }
}
