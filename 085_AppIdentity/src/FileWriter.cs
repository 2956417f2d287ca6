/*
 * Opens a file for writing, either replacing or appending, with no sharing unless a share mode is
 * given.
 */
using System;
using System.IO;

namespace App.Identity
{
	internal sealed class FileWriter : FileStreamBase
	{
		internal FileWriter(string path) : this(path, false) { }
		internal FileWriter(string path, bool append) : this(path, append, FileShare.None) { }
		internal FileWriter(string path, bool append, FileShare share)
		{
			try
			{
				L = FileOpener2.W(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
			}
			catch (Exception e)
			{
				// Turns any opening failure into an IOException, keeping the original as the inner
				// exception.
				throw new IOException(e.Message, e);
			}
		}
	}
}
