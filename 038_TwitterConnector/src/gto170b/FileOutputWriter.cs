/*
 * Writes to files through JPO.qF, by default in create mode with no sharing, and rethrows any
 * failure as an IOException.
 */
using System;
using System.IO;

namespace gto170b {
	internal sealed class FileOutputWriter : Jbw {
		internal FileOutputWriter(string path) : this(path, false) {
		}

		internal FileOutputWriter(string path, bool append) : this(path, append, System.IO.FileShare.None) {
		}

		internal FileOutputWriter(string path, bool append, System.IO.FileShare share) {
  			try {
				// With append false, FileMode.Create truncates any existing file.
				C = JPO.qF(path, append ? System.IO.FileMode.Append : System.IO.FileMode.Create, System.IO.FileAccess.Write, share);
			}
			catch (Exception e) {
				// The original exception stays available as InnerException.
				throw new System.IO.IOException(e.Message, e);
			}
		}
	}
}
