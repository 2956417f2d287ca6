/*
 * Opens a file for writing, either appending or creating it fresh, and rethrows any failure as an
 * IOException.
 */
namespace Ldap.Scripts {
	internal sealed class FileWriter : StreamWrapper {
		internal FileWriter(string path) : this(path, false) {
		}
		/// <summary>
		/// Defaults to FileShare.None, denying other handles access to the file.
		/// </summary>
		internal FileWriter(string path, bool append) : this(path, append, System.IO.FileShare.None) {
		}
		internal FileWriter(string path, bool append, System.IO.FileShare share) {
			try {
				a = FileStreamFactory.c(path, append ? System.IO.FileMode.Append : System.IO.FileMode.Create, System.IO.FileAccess.Write, share);
			} catch (System.Exception ex) {
				// The original exception stays as the inner exception, so its cause remains
				// visible.
				throw new System.IO.IOException(ex.Message, ex);
			}
		}
	}
}
