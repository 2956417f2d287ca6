namespace zenbeRia {
	using System;
	using System.IO;

	internal sealed class LogStream : OutputStreamBase {
		internal LogStream(string path) : this(path, false) {
		}

		internal LogStream(string path, bool append) : this(path, append, FileShare.None) {
		}

		// Opens a file stream for writing, either appending to the file or creating it anew,
		// with the specified share mode.
		internal LogStream(string path, bool append, FileShare share) {
			try { 
				// Create truncates an existing file; Append keeps its contents.
				BaseStream = FileOpener.Open(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);            
			} catch (Exception inner) {
				// Any open failure becomes an IOException carrying the original message and inner
				// exception.
				throw new IOException(inner.Message, inner);
      }
		}
	} // class LogStream
} // namespace
