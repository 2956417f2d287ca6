/*
 * Opens a file for write-only access through NativeFile, appending or overwriting, and stores the
 * result in handle; any open failure is rethrown as IOException.
 */
using System;
using System.IO;
namespace rro150C
{
	internal sealed class FileOutputStream : OutputStreamBase
	{
		internal FileOutputStream(string path)
			: this(path, false)
		{
		}

		/// <summary>
		/// Sharing defaults to FileShare.None, so other openers are refused while this stream holds
		/// the file.
		/// </summary>
		internal FileOutputStream(string path, bool append)
			: this(path, append, FileShare.None)
		{
		}

		internal FileOutputStream(string path, bool append, FileShare share)
		{
			try
			{
				// When append is false, FileMode.Create makes a new file or truncates an existing
				// one to zero length.
				handle = NativeFile.Open(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
			}
			catch (Exception ex)
			{
				// Wrapping keeps the original message and inner exception, so callers need to
				// catch only IOException.
				throw new IOException(ex.Message, ex);
			}
		}
	}
}
