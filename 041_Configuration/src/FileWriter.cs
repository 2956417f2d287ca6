/*
 * Opens a file for writing, truncating it or appending, keeps the stream in the inherited field,
 * and rethrows any opening failure as an IOException.
 */
using System;
using System.IO;

namespace Configuration
{
	internal sealed class FileWriter : FileStreamBase
	{
		internal FileWriter(string path) : this(path, false)
		{
		}

		/// <summary>
		/// Defaults to FileShare.None, which requests that no other handle share the file while it
		/// is open.
		/// </summary>
		internal FileWriter(string path, bool append) : this(path, append, FileShare.None)
		{
		}

		internal FileWriter(string path, bool append, FileShare share)
		{
			try
			{
				this.stream = FileUtil.OpenFile(path, (!append) ? FileMode.Create : FileMode.Append, FileAccess.Write, share);
			}
			catch (Exception ex)
			{
				throw new IOException(ex.Message, ex);
			}
		}
	}
}
