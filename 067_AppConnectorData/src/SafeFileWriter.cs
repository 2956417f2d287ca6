/*
 * Opens a file for writing, either truncating or appending, and rethrows any failure during
 * opening as an IOException.
 */
using System;
using System.IO;

namespace App.Connector.Data
{
	internal sealed class SafeFileWriter : StreamWrapperBase
	{
		internal SafeFileWriter(string path) : this(path, false)
		{
		}

		/// <summary>
		/// Defaults to no file sharing.
		/// </summary>
		internal SafeFileWriter(string path, bool append) : this(path, append, FileShare.None)
		{
		}

		internal SafeFileWriter(string path, bool append, FileShare share)
		{
			try
			{
				this.P = FileOpener.v(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
			}
			catch (Exception e)
			{
				// Every exception type becomes an IOException that keeps the original message and
				// inner exception, so callers need only catch IOException.
				throw new IOException(e.Message, e);
			}
		}
	}
}
