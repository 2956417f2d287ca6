/*
 * Opens a file for writing, either truncating it or appending to it, and keeps the resulting
 * stream.
 */
using System;
using System.IO;


namespace dpp150u {
	internal sealed class FileOutputStream : OutputStreamBase {
		internal FileOutputStream(string path) : this(path, false) { }

		internal FileOutputStream(string path, bool append)
			: this(path, append, FileShare.None) {
		}

		internal FileOutputStream(string path, bool append, FileShare share) {
			try {
				this.stream = FileHelper.OpenFile(
					path,
					append ? FileMode.Append : FileMode.Create,
					FileAccess.Write,
					share);
			}
			catch (Exception ex) {
				// Any failure to open is rethrown as an IOException that keeps the original
				// message and wraps the original exception.
				throw new IOException(ex.Message, ex);
			}
		}
	}
}
