/*
 * Opens a file write-only, truncating or appending, and keeps the stream; any failure while
 * opening becomes an IOException.
 */
using System;
using System.IO;

namespace Interop {
	internal sealed class WritableFileStream : FileStreamBase {
		internal WritableFileStream(string path)
			: this(path, false) {
		}

		/// <summary>
		/// Defaults to FileShare.None, so no other handle may share the file while this stream is
		/// open.
		/// </summary>
		internal WritableFileStream(string path, bool append)
			: this(path, append, System.IO.FileShare.None) {
		}

		internal WritableFileStream(string path, bool append, System.IO.FileShare share) {
			try {
				stream = PathBuilder.OpenStream(path, append ? System.IO.FileMode.Append : System.IO.FileMode.Create, System.IO.FileAccess.Write, share);
			}
			catch (Exception e) {
				// Every exception is wrapped, even an IOException, keeping its message and the
				// original as inner exception.
				throw new System.IO.IOException(e.Message, e);
			}
		}
	}
}
