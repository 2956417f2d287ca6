/*
 * Builds a write-only writer by passing the path, Create or Append mode and a sharing option to
 * UrlHelper.P, keeping the result in M.
 */
using System;
using System.IO;

namespace SharePointProvider
{
	internal sealed class FileWriter : AttachmentSource
	{
		internal FileWriter(string path)
			: this(path, false)
		{
		}

		internal FileWriter(string path, bool append)
			: this(path, append, FileShare.None)
		{
		}

		internal FileWriter(string path, bool append, FileShare share)
		{
			try
			{
				M = UrlHelper.P(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
			}
			catch (Exception innerException)
			{
				// Every failure, whatever its type, reaches callers as an IOException that keeps
				// the original as its inner exception.
				throw new IOException(innerException.Message, innerException);
			}
		}
	}
}
