/*
 * Opens the file at a path for writing, either truncating it or appending to it, keeps the result
 * of LVq.y in M, and reports any failure as IOException.
 */
using System;
using System.IO;

namespace ck150y
{
	internal sealed class FileOutputWriter : LRB
	{
		internal FileOutputWriter(string path)
			: this(path, false)
		{
		}

		internal FileOutputWriter(string path, bool append)
			: this(path, append, FileShare.None)
		{
		}

		internal FileOutputWriter(string path, bool append, FileShare share)
		{
			try
			{
				M = LVq.y(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
			}
			catch (Exception ex)
			{
				// The original exception is kept as InnerException, so callers that catch
				// IOException still see its type and stack trace.
				throw new IOException(ex.Message, ex);
			}
		}
	}
}
