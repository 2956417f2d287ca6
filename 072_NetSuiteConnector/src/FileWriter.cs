/*
 * Opens a write-only file through PathHelper.m, creating or appending, and stores the result in d;
 * the shorter constructors default to create mode and FileShare.None.
 */
using System;
using System.IO;

namespace NetSuiteConnector
{
	internal sealed class FileWriter : WriterBase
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
				d = PathHelper.m(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
			}
			catch (Exception ex)
			{
				// Any failure, whatever its type, reaches callers as an IOException, with the
				// original kept as the inner exception.
				throw new System.IO.IOException(ex.Message, ex);
			}
		}
	}
}
