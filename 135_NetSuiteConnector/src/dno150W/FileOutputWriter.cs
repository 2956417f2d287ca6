/*
 * Opens a file for writing through CrX.j, appending or overwriting, and keeps the result in t.
 */
using System;
using System.IO;

namespace dno150W {
	internal sealed class FileOutputWriter : CiC {
		internal FileOutputWriter(string path) : this(path, false) {
		}

		internal FileOutputWriter(string path, bool append) : this(path, append, FileShare.None) {
		}

		internal FileOutputWriter(string path, bool append, FileShare share) {
			try {
				t = CrX.j(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
			}
			catch (Exception ex) {
				// Any failure while opening becomes an IOException, with the original as its inner
				// exception.
				throw new IOException(ex.Message, ex);
			}
		}
	}
}
