/*
 * Opens a file for write-only access through FileStreamFactory, either replacing its contents or
 * appending, and keeps the result in the inherited stream field.
 */
namespace App.Files {
    internal sealed class FileWriter : FileStreamBase {
        internal FileWriter(string path) : this(path, false) {
        }
        /// <summary>
        /// Unless a share mode is given, no other handle may open the file while this one holds it.
        /// </summary>
        internal FileWriter(string path, bool append) : this(path, append, System.IO.FileShare.None) {
        }
        internal FileWriter(string path, bool append, System.IO.FileShare share) {
            try {
                stream = FileStreamFactory.Open(path, append ? System.IO.FileMode.Append : System.IO.FileMode.Create, System.IO.FileAccess.Write, share);
            } catch (System.Exception e) {
                throw new System.IO.IOException(e.Message, e);
            }
        }
    }
}
