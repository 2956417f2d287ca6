namespace Connectivity {
    internal sealed class FileStreamWriter : IStreamHolder {
        /// <summary>
        /// Defaults to replacing the file rather than appending, with no sharing.
        /// </summary>
        internal FileStreamWriter (string path): this (path, false) {
        }

        internal FileStreamWriter (string path, bool append): this (path, append, System.IO.FileShare.None) {
        }

        /// <summary>
        /// Any exception from opening is rethrown as IOException with the same message, keeping the
        /// original as the inner exception.
        /// </summary>
        internal FileStreamWriter (string path, bool append, System.IO.FileShare share) {
            try {
                // Without append, FileMode.Create is requested, which truncates an existing file.
                this.Stream = FileOpener.Open (path, append ? System.IO.FileMode.Append : System.IO.FileMode.Create, System.IO.FileAccess.Write, share);
            }
            catch (System.Exception ex) { throw new System.IO.IOException (ex.Message, ex); }
        }
    }
}
