namespace lanmeTia {
	using System;
	using System.IO;
	
	/// <summary>
	/// A file stream that opens its file for writing when it is constructed.
	/// </summary>
	internal sealed class oqV : MZU {
		/// <summary>
		/// Creates the stream. The file is created if it doesn't exist and
		/// truncated if it already exists. It can't be opened by another process.
		/// </summary>
		/// <param name="fileName">The file to open.</param>
		internal oqV(string fileName)
			: this(fileName, false) {

		}

		/// <summary>
		/// Creates the stream. The file is created if it doesn't exist. It can't
		/// be opened by another process.
		/// </summary>
		/// <param name="fileName">The file to open.</param>
		/// <param name="append">If true, writes are appended to an existing file;
		///	otherwise an existing file is truncated.</param>
		internal oqV(string fileName, bool append)
			: this(fileName, append, FileShare.None) {

		}

		/// <summary>
		/// Creates the stream. The file is created if it doesn't exist.
		/// </summary>
		/// <param name="fileName">The file to open.</param>
		/// <param name="append">If true, writes are appended to an existing file;
		///	otherwise an existing file is truncated.</param>
		/// <param name="share">How the file may be shared with other processes.</param>
		internal oqV(string fileName, bool append, FileShare share) {
			try {
				// FileMode.Append is only valid with FileAccess.Write, and it positions writes at
				// the end of an existing file; FileMode.Create truncates one instead.
				v = ooV.x(fileName, (append ? FileMode.Append : FileMode.Create), FileAccess.Write, share);
			} catch (System.Exception ex) {
				// Every failure, including bad arguments and denied access, surfaces as one
				// IOException; the message is kept and the original exception stays as the inner
				// exception.
				throw new System.IO.IOException(ex.Message, ex);
			}
		}
	}
}
