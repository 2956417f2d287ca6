/*
 * Opens a file for writing through FileOpener and reports any failure to open it as an
 * IOException.
 */
using System;
using System.IO;

namespace App.Items {
	sealed class FileWriter : FileStreamBase {
		internal static char[] CharBuffer;

		internal FileWriter(string b) : this(b, false) {
		}

		internal FileWriter(string b, bool d) : this(b, d, FileShare.None) {
		}

		internal FileWriter(string b, bool d, FileShare e) {
			try {
				// True d appends to the file; false recreates it, discarding any existing content.
				x = FileOpener.O(b, d ? FileMode.Append : FileMode.Create, FileAccess.Write, e);
			} catch (Exception ex) {
				// Keeps the original exception as the inner exception.
				throw new IOException(ex.Message, ex);
			}
		}
	}
}
