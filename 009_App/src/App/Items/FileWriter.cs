/*
 * Opens a file for writing through FileTarget.OpenFile and keeps the stream in the inherited
 * stream field; the shorter constructors default to overwriting the file and sharing nothing.
 */
using System;

namespace App.Items
{
	sealed class FileWriter : WriterBase
	{
		internal FileWriter(FileTarget target)
			: this(target.GetPath(), false)
		{
		}

		internal FileWriter(string path)
			: this(path, false)
		{
		}

		internal FileWriter(string path, bool append)
			: this(path, append, System.IO.FileShare.None)
		{
		}

		internal FileWriter(string path, bool append, System.IO.FileShare share)
		{
			try {
				// Append adds to the end of an existing file, while Create truncates one that
				// already exists.
				stream = FileTarget.OpenFile(path, (append ? System.IO.FileMode.Append : System.IO.FileMode.Create), System.IO.FileAccess.Write, share);
			}
			catch (System.Exception x) {
				// Any failure is rethrown as IOException, with the original exception kept as the
				// inner exception.
				throw new System.IO.IOException(x.Message, x);
			}
		}
	}
}
