/*
 * Opens a file for write-only access, either truncating it or appending to it, and turns any
 * failure while opening into an IOException.
 */
using System;
using System.IO;

namespace YouTubeAnalytics
{
	internal sealed class TextFileWriter : fsf
	{
		internal TextFileWriter(string path)
			: this(path, false)
		{
		}

		internal TextFileWriter(string path, bool append)
			: this(path, append, FileShare.None)
		{
		}

		internal TextFileWriter(string path, bool append, FileShare share)
		{
			try
			{
				c = fbW.V(path, (append ? FileMode.Append : FileMode.Create), FileAccess.Write, share);
			}
			catch (Exception ex)
			{
				// Callers need to catch only IOException; the original exception stays available
				// as InnerException.
				throw new IOException(ex.Message, ex);
			}
		}
	}
}
