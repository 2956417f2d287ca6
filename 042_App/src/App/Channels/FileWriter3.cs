/*
 * Opens a file for write-only access, either appending or overwriting, and turns any failure into
 * an IOException.
 */
namespace App.Channels {
    internal sealed class FileWriter3:FileStreamBase {
	   internal FileWriter3(string path):this(path, false) { }
	   /// <summary>
	   /// Sharing defaults to FileShare.None, so other opens of the file are declined while this
	   /// one holds it.
	   /// </summary>
	   internal FileWriter3(string path, bool append):this(path, append, System.IO.FileShare.None) { }
	   internal FileWriter3(string path, bool append, System.IO.FileShare share) {
	   	    // Append keeps existing content, while Create replaces it; the caught exception stays
	   	    // as the inner exception.
	   	    try { U = FileFactory.S(path, append ? System.IO.FileMode.Append : System.IO.FileMode.Create, System.IO.FileAccess.Write, share); }
	   	    catch (System.Exception e) {throw new System.IO.IOException(e.Message, e); }
	   }
    }
}
