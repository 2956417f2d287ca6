/*
 * Opens a file for writing as BaseStream, either truncating or appending, and reports any failure
 * to open it as an IOException.
 */
using System;
using System.IO;

namespace DriverIO
{
	internal sealed class FileOutputStream : OutputStreamBase
	{
		/// <summary>
		/// Truncates the file and denies sharing to any other opener.
		/// </summary>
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
				BaseStream = FileSystem.OpenFile(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
			}
			catch (Exception innerException)
			{
				// The original exception stays reachable as InnerException.
				throw new IOException(innerException.Message, innerException);
			}
		}
	}
}
