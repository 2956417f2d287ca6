/*
 * Opens a file for writing, either truncating or appending, and stores the stream as innerStream;
 * any failure while opening is rethrown as an IOException.
 */
using System;
using System.IO;

namespace sx220t
{
	internal sealed class FileWriteStream : StreamBase
	{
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
				this.innerStream = FileOpener.Open(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
			}
			catch (Exception ex)
			{
				// Every exception, even an IOException, is wrapped, so callers only see
				// IOException and the original error stays available as the inner exception.
				throw new IOException(ex.Message, ex);
			}
		}
	}
}
