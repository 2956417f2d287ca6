namespace cx160k {
    internal sealed class FileWriteStream : kbH {
        /// <summary>
        /// Defaults append to false, so the chain below opens with FileMode.Create and replaces any
        /// existing file.
        /// </summary>
        internal FileWriteStream(string path) : this(path, false) {
        }
        /// <summary>
        /// Passes FileShare.None as the default sharing mode.
        /// </summary>
        internal FileWriteStream(string path, bool append) : this(path, append, System.IO.FileShare.None) {
        }
        internal FileWriteStream(string path, bool append, System.IO.FileShare share) {
            try {
                this.E = kOu.L(path, append ? System.IO.FileMode.Append : System.IO.FileMode.Create, System.IO.FileAccess.Write, share);
            } catch (System.Exception e) {
                // Every failure while opening is rethrown as IOException, keeping the original
                // message and the original exception as the inner exception.
                throw new System.IO.IOException(e.Message, e);
            }
        }
    }
}
