/*
 * Opens a file for writing, truncating or appending, and keeps its stream as the writer's output;
 * any failure to open surfaces as an IOException.
 */
using System;
using System.IO;

namespace SelneVio.SQLite
{
	internal sealed class FileOutputWriter : OutputWriter
	{
		/// <summary>
		/// Defaults to truncating with no sharing.
		/// </summary>
		internal FileOutputWriter(string path) : this(path, false)
		{
		}

		internal FileOutputWriter(string path, bool append) : this(path, append, FileShare.None)
		{
		}

		internal FileOutputWriter(string path, bool append, FileShare share)
		{
			try
			{
				this.OutputStream = FileHelper.Open(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
			}
			catch (Exception ex)
			{
				// The original exception stays as the inner exception.
				throw new IOException(ex.Message, ex);
			}
		}
	}
}
