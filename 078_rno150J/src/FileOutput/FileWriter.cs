/*
 * Opens a file for writing through FileOpener2.b and stores the result in Y; the shorter
 * constructors default to overwriting and FileShare.None.
 */
#pragma warning disable 109


namespace FileOutput {
    internal sealed class FileWriter : WriterBase {
        internal FileWriter(string path) : this(path, false)
        {
        }

        internal FileWriter(string path, bool append) : this(path, append, System.IO.FileShare.None)
        {
        }

        internal FileWriter(string path, bool append, System.IO.FileShare share)
        {
            try {
                // When append is false, Create overwrites any existing file.
                this.Y = FileOpener2.b(path, append ? System.IO.FileMode.Append : System.IO.FileMode.Create, System.IO.FileAccess.Write, share);
            }
            catch (System.Exception e) {
                // Every failure is rethrown as IOException with the original exception kept as its
                // inner exception.
                throw new System.IO.IOException(e.Message, e);
            }
        }
    }
}
