/*
 * Opens a file for writing and keeps it as the inner stream; the shorter constructors default to
 * overwriting and to FileShare.None.
 */
using System;
using System.IO;

namespace dno150L  {
	internal sealed class FileOutputStream : OutputStreamBase {
		internal FileOutputStream(string path) : this(path, false) {
		}

		internal FileOutputStream(string path, bool append) : this(path, append, FileShare.None) {
		}

		internal FileOutputStream(string path, bool append, FileShare share) {
			try {
				// When append is true, writes go to the end of the file; otherwise FileMode.Create
				// creates the file or empties an existing one.
				InnerStream = FileUtil.OpenFile(path, (append ? FileMode.Append : FileMode.Create), FileAccess.Write, share);
			} catch (Exception ex) {
				// Every failure reaches callers as an IOException, with the original exception
				// kept as the inner exception.
				throw new IOException(ex.Message, ex);
			}
		}
	}
}
