/*
 * Opens a file for writing through constructors that chain to one choosing create or append mode,
 * defaulting to overwrite with no sharing.
 */
using System;
using System.IO;

namespace FileWriting {
	internal sealed class FileWriteStream : FileStreamBase {
		internal FileWriteStream(FileOpener2 opener) : this(opener.GetPath(), false) {


		}

		internal FileWriteStream(string path) : this(path, false) {


		}

		internal FileWriteStream(string path, bool append) : this(path, append, FileShare.None) {


		}

		internal FileWriteStream(string path, bool append, FileShare share) {
			try {
				InnerStream = FileOpener2.Open(path, (!append) ? FileMode.Create : FileMode.Append, FileAccess.Write, share);
			} catch (Exception e) {
				// Any open failure surfaces as an IOException, with the original exception kept as
				// the inner exception.
				throw new IOException(e.Message, e);
			}
		}
	}
}
