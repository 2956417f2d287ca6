/*
 * Chained constructors default to overwrite with no sharing, pass the chosen file mode and write
 * access to Hr.x, and rewrap any failure as IOException.
 */
using System;
using System.IO;

namespace calneRen
{
	internal sealed class WriteFileStream : cH
	{
		internal WriteFileStream(string path) : this(path, false)
		{
		}

		internal WriteFileStream(string path, bool append) : this(path, append, FileShare.None)
		{
		}

		internal WriteFileStream(string path, bool append, FileShare share)
		{
			try
			{
				this.alj = Hr.x(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
			}
			catch (Exception innerException)
			{
				// Keeps the inner message and cause, so callers need to catch only IOException.
				throw new IOException(innerException.Message, innerException);
			}
		}
	}
}
