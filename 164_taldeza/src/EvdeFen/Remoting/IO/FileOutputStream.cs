/*
 * Opens a file for writing, truncating or appending, and rethrows any failure while opening as an
 * IOException wrapping the original.
 */
using System;
using System.IO;

namespace EvdeFen.Remoting.IO
{
	internal sealed class FileOutputStream : OutputStreamBase
	{
		internal FileOutputStream(string path)
			: this(path, false)
		{
		}

		/// <summary>
		/// Defaults to FileShare.None, so other handles cannot open the file while this one is
		/// open.
		/// </summary>
		internal FileOutputStream(string path, bool append)
			: this(path, append, FileShare.None)
		{
		}

		internal FileOutputStream(string path, bool append, FileShare share)
		{
			try
			{
				stream = FileHelper.Open(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
			}
			catch (Exception e)
			{
				throw new IOException(e.Message, e);
			}
		}
	}
}
