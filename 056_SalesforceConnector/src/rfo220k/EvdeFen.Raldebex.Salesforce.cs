/*
 * Opens a file for writing through RzN.S and keeps the result in S, creating or appending by flag,
 * with a chosen sharing mode.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;

#region Ship Namespaces

namespace rfo220k {
	internal sealed class FileWriteStream : RKj {
		internal static byte[] SharedBuffer;

		/// <summary>
		/// Defaults to replacing the file, with no sharing.
		/// </summary>
		internal FileWriteStream(string path) : this(path, false) {
		}

		internal FileWriteStream(string path, bool append) : this(path, append, FileShare.None) {
		}

		internal FileWriteStream(string path, bool append, FileShare share) {
			try {
				S = RzN.S(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
			} catch (Exception ex) {
				// Any opening failure becomes an IOException with the same message, keeping the
				// original as inner exception.
				throw new IOException(ex.Message, ex);
			}
		}
	}
}

#endregion
