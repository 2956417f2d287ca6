using System;
using System.IO;

namespace App.Results
{
	internal sealed class SafeFileWriter : WriterBase
	{
		// Creates a file stream with the specified path, overwriting the file, with no file sharing
		internal SafeFileWriter(string path)
			: this(path, false)
		{
		}

		// Creates a file stream with the specified path and append flag, with no file sharing.
		internal SafeFileWriter(string path, bool append)
			: this(path, append, FileShare.None)
		{
		}

		// Creates a file stream with the specified path, append flag, and file sharing options
		internal SafeFileWriter(string path, bool append, FileShare share)
		{
			try
			{
				// Append only works with write-only access; Create empties an existing file.
				OutputStream = FileStreamFactory.Open(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
			}
			catch (Exception ex)
			{
				// Any failure, including bad arguments or denied access, surfaces as one
				// IOException type, keeping the message and the original as inner exception.
				throw new IOException(ex.Message, ex);
			}
		}
	}
}
