/*
 * Opens a write-only stream through FileOpener in create or append mode, and rethrows any failure
 * while opening as an IOException that wraps the original exception.
 */
using System;
using System.IO;

namespace App.FileWriting
{
	internal sealed class SafeFileWriter : WriterBase
	{
		internal SafeFileWriter(string path) : this(path, false)
		{
		}

		/// <summary>
		/// Without a share argument, the constructor passes FileShare.None as the share mode.
		/// </summary>
		internal SafeFileWriter(string path, bool append) : this(path, append, FileShare.None)
		{
		}

		internal SafeFileWriter(string path, bool append, FileShare share)
		{
			try
			{
				stream = FileOpener.Open(path, (append ? FileMode.Append : FileMode.Create), FileAccess.Write, share);
			}
			catch (Exception e)
			{
				throw new IOException(e.Message, e);
			}
		}
	}
}
