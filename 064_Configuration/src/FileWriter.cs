/*
 * Passes the path, Append or Create mode, write access and a share mode to FileOpener.n, storing
 * the result in u.
 */
namespace Configuration {
	internal sealed class FileWriter: WriterBase {
		internal FileWriter(string path) : this(path, false) {
		}

		internal FileWriter(string path, bool append) : this(path, append, System.IO.FileShare.None) {
		}

		internal FileWriter(string path, bool append, System.IO.FileShare share) {
			try {
				this.u = FileOpener.n(path, append ? System.IO.FileMode.Append : System.IO.FileMode.Create, System.IO.FileAccess.Write, share);
			} catch (System.Exception ex) {
				// Any failure becomes an IOException that keeps the original message and exception
				// as its inner exception.
				throw new System.IO.IOException(ex.Message, ex);
			}
		}
	}
}
