/*
 * Opens a file for write-only access, truncating it or appending to it, and rethrows any failure
 * as an IOException that wraps the original exception.
 */
using System;
using System.Data.Common;
using System.IO;

namespace OfxStatements {
	internal sealed class SafeFileWriter : FileChannel {
		internal SafeFileWriter(string path)
			: this(path, false) {
		}
		/// <summary>
		/// Unless a share mode is passed, FileShare.None is used.
		/// </summary>
		internal SafeFileWriter(string path, bool append)
			: this(path, append, FileShare.None) {
		}
		internal SafeFileWriter(string path, bool append, FileShare share) {
			try {
				// When append is false, FileMode.Create is used; when it is true, FileMode.Append
				// is used.
				d = PathUtil.h(path, !append ? FileMode.Create : FileMode.Append, FileAccess.Write, share);
			} catch (Exception e) {
				throw new IOException(e.Message, e);
			}
		}
	}
}
