/*
 * Opens a file for writing, overwriting or appending; the constructors chain down to the last one,
 * which defaults to overwriting with no sharing.
 */
using System;
using System.IO;
 
namespace ODataConnector {
	internal sealed class FileWriter : StreamBase {
		internal FileWriter(FileOpener fileOpener) : this(fileOpener.U(), false) {
		}
 
		internal FileWriter(string path) : this(path, false) {
		}
 
		internal FileWriter(string path, bool append) : this(path, append, FileShare.None) {
		}
 
		internal FileWriter(string path, bool append, FileShare share) {
			try {
				B = FileOpener.v(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
			} catch (Exception ex) {
				// Callers only need to catch IOException; the original failure stays as the inner
				// exception.
				throw new IOException(ex.Message, ex);
			}
		}
	}
}
