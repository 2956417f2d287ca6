/*
 * Opens a file for writing via ETk.h, keeps the result in the inherited field l, and rethrows any
 * failure as an IOException.
 */
using System;
using System.IO;

namespace cw160Y
{
	internal sealed class FileOutputStream : EWH
	{
		internal FileOutputStream(string path)
			: this(path, false)
		{
		}

		internal FileOutputStream(string path, bool append)
			: this(path, append, FileShare.None)
		{
		}

		internal FileOutputStream(string path, bool append, FileShare share)
		{
			try
			{
				// Without append, FileMode.Create truncates an existing file; with append, writes
				// go to its end.
				l = ETk.h(path, ((!append) ? FileMode.Create : FileMode.Append), FileAccess.Write, share);
			}
			catch (Exception ex)
			{
				// The original exception stays attached as the inner exception.
				throw new IOException(ex.Message, ex);
			}
		}
	}
}
