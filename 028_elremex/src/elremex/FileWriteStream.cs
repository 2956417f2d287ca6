/*
 * Opens a file for writing in Append or Create mode and rethrows any failure while opening as an
 * IOException.
 */
using System;
using System.IO;

namespace elremex
{
	internal sealed class FileWriteStream : AGy
	{
		internal FileWriteStream(string path) : this(path, false)
		{
		}

		internal FileWriteStream(string path, bool append) : this(path, append, FileShare.None)
		{
		}

		internal FileWriteStream(string path, bool append, FileShare share)
		{
			try
			{
				this.i = AbP.R(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
			}
			catch (Exception ex)
			{
				// Callers only need to catch IOException, and the original exception is kept as
				// the inner exception.
				throw new IOException(ex.Message, ex);
			}
		}
	}
}
