/*
 * Constructors default to create mode and no sharing, passing mode, write access and sharing to
 * FileOpener.w.
 */
namespace App.Drivers {
	using System;
	using System.IO;

	sealed class FileWriter : FileHandleBase {
		internal FileWriter(string path)
			: this(path, false) {
		}

		internal FileWriter(string path, bool append)
			: this(path, append, FileShare.None) {
		}

		internal FileWriter(string path, bool append, FileShare share) {
			try {
				i = FileOpener.w(path, append ? FileMode.Append : FileMode.Create,
					FileAccess.Write, share);
			}
			catch (Exception ex) {
				// Any exception becomes an IOException that keeps the original message and inner
				// exception.
				throw new IOException(ex.Message, ex);
			}
		}
	}
}
