/*
 * Opens a file for write-only access and stores the stream in Stream, rethrowing any open failure
 * as an IOException wrapping the original.
 */
using System.IO;
using System;

namespace App.Results {
	internal sealed class FileWriter : WriterBase2 {
		internal FileWriter(string path) : this(path, false) { }
		internal FileWriter(string path, bool append) : this(path, append, FileShare.None) { }
		internal FileWriter(string path, bool append, FileShare share) {
			// Append adds after existing content; otherwise Create makes the file or truncates it.
			try { Stream = FileOpener.Open(path, (append ? FileMode.Append : FileMode.Create), FileAccess.Write, share); }
			catch(Exception ex) { throw new IOException(ex.Message, ex); }
		}
	}
}
