/*
 * Opens a file for writing through FileOpener and rethrows any failure as an IOException that
 * keeps the original as its inner exception.
 */
using System;
using System.IO;

namespace App.DateFunctions
{
	internal sealed class SafeFileWriter : FileStreamBase
	{
		internal SafeFileWriter(string path) : this(path, false)
		{
		}

		/// <summary>
		/// Defaults to FileShare.None, so other handles cannot open the file meanwhile.
		/// </summary>
		internal SafeFileWriter(string path, bool append) : this(path, append, FileShare.None)
		{
		}

		internal SafeFileWriter(string path, bool append, FileShare share)
		{
			try
			{
				// Without append, FileMode.Create truncates an existing file.
				Stream = FileOpener.Open(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
			}
			catch (Exception ex)
			{
				throw new IOException(ex.Message, ex);
			}
		}
	}
}
