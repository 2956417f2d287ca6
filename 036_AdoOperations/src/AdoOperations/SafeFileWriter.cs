/*
 * Opens a file for writing, defaulting to overwrite with no sharing, and turns any failure to open
 * it into an IOException.
 */
using System;
using System.IO;

namespace AdoOperations
{
	internal sealed class SafeFileWriter : StreamBase
	{
		internal SafeFileWriter(string path) : this(path, false)
		{
		}

		internal SafeFileWriter(string path, bool append) : this(path, append, FileShare.None)
		{
		}

		internal SafeFileWriter(string path, bool append, FileShare share)
		{
			try
			{
				// FileMode.Create truncates an existing file; Append writes at its end.
				this.a = FileStreamOpener.q(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
			}
			catch (Exception ex)
			{
				// Any failure is rethrown as IOException with the same message, keeping the
				// original as the inner exception.
				throw new IOException(ex.Message, ex);
			}
		}
	}
}
