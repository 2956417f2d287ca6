/*
 * Opens a file for writing, either appending or overwriting, and keeps the stream in the inherited
 * field a.
 */
using System;
using System.IO;

namespace cos160A;

internal sealed class MUa : MKN {
	internal MUa(string path) : this(path, false) {
	}

	internal MUa(string path, bool append) : this(path, append, FileShare.None) {
	}

	internal MUa(string path, bool append, FileShare share) {
		try
		{
			a = MyG.C(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
		}
		catch (Exception ex)
		{
			// Callers see every open failure as IOException, with the original kept as the inner
			// exception.
			throw new IOException(ex.Message, ex);
		}
	}
}
