/*
 * Opens a file for write-only access in Create or Append mode, and rethrows any failure while
 * opening as an IOException that keeps the original as its inner exception.
 */
using System;
using System.IO;

namespace cx160C
{
	internal sealed class FileWriteStream : Qni
	{
		/// <summary>
		/// Defaults to Create mode, which overwrites an existing file, and to no sharing.
		/// </summary>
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
				this.g = QjL.E(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
			}
			catch (Exception ex)
			{
				throw new IOException(ex.Message, ex);
			}
		}
	}
}
