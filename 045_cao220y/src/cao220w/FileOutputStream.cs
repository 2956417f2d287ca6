/*
 * Opens a path for writing, either truncating or appending, and keeps YYD.F's result in the
 * inherited O; any opening failure is rethrown as IOException.
 */
namespace cao220w {
	using System;
	using System.IO;
	using System.Runtime.CompilerServices;

	internal sealed class FileOutputStream : RZ {
		internal FileOutputStream(YYD file) : this(file.V(), false) {
		}

		internal FileOutputStream(string path) : this(path, false) {
		}

		internal FileOutputStream(string path, bool append) : this(path, append, FileShare.None) {
		}

		internal FileOutputStream(string path, bool append, FileShare share) {
			try {
				// FileMode.Create truncates an existing file, while Append keeps its contents and
				// writes at the end.
				O = YYD.F(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
			} catch (Exception ex) {
				throw new IOException(ex.Message, ex);
			}
		}
	}
}
