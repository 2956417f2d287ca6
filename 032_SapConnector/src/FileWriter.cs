/*
 * Opens a write stream at a path through FileStreamOpener, creating or appending to the file, and
 * turns any opening failure into an IOException that wraps the original.
 */
using System;
using System.IO;

namespace SapConnector
{
	internal sealed class FileWriter : FileStreamBase
	{
		internal FileWriter(string path) : this(path, false)
		{
		}

		/// <summary>
		/// Without an explicit share mode, the file is requested with FileShare.None.
		/// </summary>
		internal FileWriter(string path, bool append) : this(path, append, FileShare.None)
		{
		}

		internal FileWriter(string path, bool append, FileShare share)
		{
			try
			{
				Stream = FileStreamOpener.Open(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
			}
			catch (Exception innerException)
			{
				// Copying the inner message keeps the error text the caller sees unchanged.
				throw new IOException(innerException.Message, innerException);
			}
		}
	}
}
