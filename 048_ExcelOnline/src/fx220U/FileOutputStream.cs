/*
 * Opens a file for writing and rethrows any failure from that step as an IOException.
 */
namespace fx220U {
	internal sealed class FileOutputStream: CNG {
		internal static char[] CharBuffer;

		internal FileOutputStream(string path): this(path, false) {
		}

		/// <summary>
		/// The default share mode passed on is FileShare.None.
		/// </summary>
		internal FileOutputStream(string path, bool append): this(path, append, System.IO.FileShare.None) {
		}

		internal FileOutputStream(string path, bool append, System.IO.FileShare share) {
			try {
				// append picks FileMode.Append; otherwise FileMode.Create truncates any existing
				// file.
				k = CBN.B(path, (append?System.IO.FileMode.Append: System.IO.FileMode.Create), System.IO.FileAccess.Write, share);
			} catch (System.Exception e) {
				// Every exception is wrapped, keeping its message and the original as
				// InnerException.
				throw new System.IO.IOException(e.Message, e);
			}
		}
	}
}
