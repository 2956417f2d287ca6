using System;
using System.IO;

namespace App.Records {
	/// <summary>
	/// Every constructor ends in the three-argument one, whose defaults are overwrite and no
	/// sharing.
	/// </summary>
	internal sealed class FileWriter : ReadableStream {
		/// <summary>
		/// Opens the given file for writing, creating it.
		/// </summary>
		/// <param name="file">The file to write.</param>
		internal FileWriter(FileOpener file) : this(file.N()) {
		}

		/// <summary>
		/// Opens the file at the given path for writing, creating it.
		/// </summary>
		/// <param name="path">The path of the file to write.</param>
		internal FileWriter(string path)
			: this(path, false) {
		}

		/// <summary>
		/// Opens the file at the given path for writing without sharing it.
		/// </summary>
		/// <param name="path">The path of the file to write.</param>
		/// <param name="append">
		/// If true, data is appended to the file; otherwise the file is created or overwritten.
		/// </param>
		internal FileWriter(string path, bool append)
			: this(path, append, FileShare.None) {
		}

		/// <summary>
		/// Opens the file at the given path for writing.
		/// </summary>
		/// <param name="path">The path of the file to write.</param>
		/// <param name="append">
		/// If true, data is appended to the file; otherwise the file is created or overwritten.
		/// </param>
		/// <param name="share">Allow or deny read/write access to the stream</param>
		internal FileWriter(string path, bool append, FileShare share) {
			try {
				// Append starts writing at the end of an existing file; Create truncates an
				// existing file to zero length first.
				f = FileOpener.j(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
			}
			catch (Exception ex) {
				// Any failure while opening, argument or access errors included, surfaces as an
				// IOException that keeps the original as its inner exception, so callers need to
				// catch only one type.
				throw new IOException(ex.Message, ex);
			}
		}
	}
}
