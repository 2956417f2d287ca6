namespace App.Reporting {
	internal sealed class FileWriteStream : StreamBase {
		/// <summary>
		/// Append defaults to false, so an existing file is overwritten.
		/// </summary>
		internal FileWriteStream(string path) : this(path, false) {
		}

		internal FileWriteStream(string path, bool append) : this(path, append, System.IO.FileShare.None) {
		}

		internal FileWriteStream(string path, bool append, System.IO.FileShare share) {
			try {
				// Create mode truncates an existing file, while Append keeps its content and
				// writes after it.
				BaseStream = FileStreams.Open(path, (append ? System.IO.FileMode.Append : System.IO.FileMode.Create), System.IO.FileAccess.Write, share);
			} catch (System.Exception exception) {
				// Any failure is rethrown as an IOException that keeps the original message and
				// exception.
				throw new System.IO.IOException(exception.Message, exception);
			}
		}
	}
}
