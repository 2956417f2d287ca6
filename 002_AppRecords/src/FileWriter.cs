/*
 * Opens a file for writing through PathSeparator.OpenFile; the shorter constructors default to
 * overwriting with no sharing.
 */
using System;
using System.IO;

namespace App.Records {
	internal sealed class FileWriter : global::App.Records.IFileStream {
		internal FileWriter(string path)
			: this(path, false)
		{
		}

		internal FileWriter(string path, bool append)
			: this(path, append, global::System.IO.FileShare.None)
		{
		}

		internal FileWriter(string path, bool append, global::System.IO.FileShare share)
		{
			try {
				// Append adds to an existing file, while Create truncates or creates it.
				stream = global::App.Records.PathSeparator.OpenFile(path, append ? global::System.IO.FileMode.Append : global::System.IO.FileMode.Create, global::System.IO.FileAccess.Write, share);
			} catch (global::System.Exception e) {
				// Any open failure becomes an IOException that keeps the original message and
				// inner exception.
				throw new global::System.IO.IOException(e.Message, e);
			}
		}
	}
}
