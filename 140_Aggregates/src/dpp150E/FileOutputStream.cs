/*
 * Opens a file for writing, either truncating it or appending to it, with no sharing by default,
 * and uses it as the output stream's base stream.
 */
using System;
using System.IO;

namespace dpp150E {
	internal sealed class FileOutputStream : OutputStreamBase {
		internal FileOutputStream(string path) : this(path, false) {
		}

		internal FileOutputStream(string path, bool append) : this(path, append, FileShare.None) {
		}

		internal FileOutputStream(string path, bool append, FileShare share) {
			try {
				BaseStream = FileHelper.OpenFile(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
			} catch (System.Exception e) {
				// Any failure while opening is rethrown as an IOException, with the original
				// exception kept as the inner exception.
				throw new IOException(e.Message, e);
			}
		}
	}
}
