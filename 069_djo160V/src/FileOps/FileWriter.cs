/*
 * Opens a write-only file stream, truncating the file unless appending, and stores it as the base
 * class's inner stream.
 */
using System;
using System.IO;

namespace FileOps
{
	internal sealed class FileWriter : FileStreamBase
	{
		internal FileWriter(string path) : this(path, false)
		{
		}

		/// <summary>
		/// By default, no other handle may open the file while this one holds it.
		/// </summary>
		internal FileWriter(string path, bool append) : this(path, append, FileShare.None)
		{
		}

		internal FileWriter(string path, bool append, FileShare share)
		{
			try
			{
				this.InnerStream = FileStreamFactory.Create(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
			}
			catch (Exception ex)
			{
				// Any failure from the factory is rethrown as IOException, with the original kept
				// as the inner exception.
				throw new IOException(ex.Message, ex);
			}
		}
	}
}
