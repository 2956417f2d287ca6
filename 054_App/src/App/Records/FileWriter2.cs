/*
 * Opens a write-only file stream for this sink; the shorter constructors default to overwriting
 * the file and allowing no sharing.
 */
namespace App.Records {
    internal sealed class FileWriter2 : FileSinkBase {
        internal FileWriter2 ( string path ) : this ( path , false ) {
        }

        internal FileWriter2 ( string path , bool append ) : this ( path , append , System.IO.FileShare.None ) {
        }

        internal FileWriter2 ( string path , bool append , System.IO.FileShare share ) {
            try {
                // Create truncates an existing file, while Append keeps its content.
                stream = FileOpener.Open ( path , append ? System.IO.FileMode.Append : System.IO.FileMode.Create , System.IO.FileAccess.Write , share );
            } catch ( System.Exception ex ) {
                 // Any open failure is rethrown as an IOException that keeps the original as its
                 // inner exception.
                 throw new System.IO.IOException ( ex.Message, ex );
            }
        }
    }
}
