/*
 * Opens a file for writing, either appending or replacing it, with no sharing unless a share mode
 * is given, and rethrows any opening failure as an IOException.
 */
using System;
using System.IO;

namespace App.Labels
{
	internal sealed class FileWriter2 : StreamWriterBase
	{
		internal FileWriter2(string path) : this(path, false)
		{
		}

		internal FileWriter2(string path, bool append) : this(path, append, FileShare.None)
		{
		}

		internal FileWriter2(string path, bool append, FileShare share)
		{
			try
			{
				// When append is false, FileMode.Create creates the file or truncates an existing
				// one.
				a = FileOpener.w(path, append ? System.IO.FileMode.Append : System.IO.FileMode.Create, FileAccess.Write, share);
			}
			catch (Exception ex)
			{
				// The original exception is kept as the inner exception.
				throw new IOException(ex.Message, ex);
			}
		}
	}
}
