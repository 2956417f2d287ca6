/*
 * Opens a file for writing through FileStreamFactory, overwriting or appending, and reports any
 * open failure as an IOException.
 */
using System;
using System.IO;

namespace App.Drivers {
	internal sealed class FileWriter2 : StreamWriterBase {
		/// <summary>
		/// Defaults to overwrite mode with FileShare.None.
		/// </summary>
		internal FileWriter2(string path) : this(path, false) {
		}

		internal FileWriter2(string path, bool append) : this(path, append, FileShare.None) {
		}

		internal FileWriter2(string path, bool append, FileShare share) {
			try {
				stream = FileStreamFactory.Open(path, (append ? FileMode.Append : FileMode.Create), FileAccess.Write, share);
			} catch (Exception ex) {
				// Callers see only IOException; the original exception stays as its inner
				// exception.
				throw new IOException(ex.Message, ex);
			}
		}
	}
}
