/*
 * Opens the file at path for writing, creating or truncating it unless append is set, stores the
 * result of BDk.y in I, and reports any failure as IOException.
 */
using System;
using System.IO;

namespace dfo150O
{
	internal sealed class FileOutputWriter : BrS
	{
		/// <summary>
		/// Defaults to overwriting, with no sharing.
		/// </summary>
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
			try {
				I = BDk.y(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
			} catch (Exception ex) {
				// Any failure becomes an IOException that keeps the original message and inner
				// exception.
				throw new IOException(ex.Message, ex);
			}
		}
	}
}
