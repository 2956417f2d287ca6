/*
 * Opens a file for writing as a StreamWrapper's inner stream, and rethrows any open failure as an
 * IOException.
 */
using System;
using System.IO;

namespace Records
{
	internal sealed class FileWriter : StreamWrapper
	{
		internal FileWriter(string path)
			: this(path, false)
		{
		}

		/// <summary>
		/// By default no other handle may share the file.
		/// </summary>
		internal FileWriter(string path, bool append)
			: this(path, append, FileShare.None)
		{
		}

		internal FileWriter(string path, bool append, FileShare share)
		{
			try
			{
				// FileMode.Create truncates an existing file, while Append keeps it and writes at
				// its end.
				InnerStream = FileStreamFactory.Open(path, (!append) ? FileMode.Create : FileMode.Append, FileAccess.Write, share);
			}
			catch (Exception ex)
			{
				// The original exception becomes the inner exception.
				throw new IOException(ex.Message, ex);
			}
		}
	}
}
