/*
 * Opens a file for write-only access through FileStreamFactory into the inherited stream field,
 * rethrowing any failure as an IOException.
 */
using System;
using System.IO;

namespace AmazonS3Metadata
{
	internal sealed class FileWriter : FileStreamBase
	{
		internal FileWriter(string path) : this(path, false)
		{
		}

		internal FileWriter(string path, bool append) : this(path, append, System.IO.FileShare.None)
		{
		}

		internal FileWriter(string path, bool append, System.IO.FileShare share)
		{
			try
			{
				// FileMode.Create empties an existing file; Append keeps it.
				stream = FileStreamFactory.Open(path, append ? FileMode.Append : FileMode.Create, System.IO.FileAccess.Write, share);
			}
			catch (Exception ex)
			{
				throw new IOException(ex.Message, ex);
			}
		}
	}
}
