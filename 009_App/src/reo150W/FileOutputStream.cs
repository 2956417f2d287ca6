/*
 * Opens a file for writing via UVi.k and rethrows any failure from that call as an IOException
 * that wraps the original exception.
 */
namespace reo150W {
    internal sealed class FileOutputStream : UNz {
        /// <summary>
        /// Defaults to overwriting, with FileShare.None so no other handle may share the file while
        /// it is open.
        /// </summary>
        internal FileOutputStream(string path) : this(path, false) {
        }
        internal FileOutputStream(string path, bool append) : this(path, append, System.IO.FileShare.None) {
        }
        internal FileOutputStream(string path, bool append, System.IO.FileShare share) {
            try {
                // Append keeps existing content and writes at its end, while Create starts from an
                // empty file.
                l = UVi.k(path, append ? System.IO.FileMode.Append : System.IO.FileMode.Create, System.IO.FileAccess.Write, share);
            } catch (System.Exception ex) {
                throw new System.IO.IOException(ex.Message, ex);
            }
        }
    }
}
