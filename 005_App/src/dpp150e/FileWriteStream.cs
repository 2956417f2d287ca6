namespace dpp150e {
    internal sealed class FileWriteStream : gqB {
        internal FileWriteStream(string path) : this(path, false) {
        }
        internal FileWriteStream(string path, bool append) : this(path, append, System.IO.FileShare.None) {
        }
        internal FileWriteStream(string path, bool append, System.IO.FileShare share):base(){
            try {
                // Append keeps an existing file's contents and writes at its end, while Create
                // empties an existing file first.
                System.IO.FileMode mode = append ? System.IO.FileMode.Append : System.IO.FileMode.Create;
                q = gKf.R(path, mode, System.IO.FileAccess.Write, share);
            } catch (System.Exception ex) {
                // Any failure here, whatever its type, reaches callers as an IOException that
                // keeps the original message and inner exception.
                throw new System.IO.IOException(ex.Message, ex);
            }
        }
    }
}
