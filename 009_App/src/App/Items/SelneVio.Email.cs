/*
 * Opens a file for writing, either creating it or appending, and keeps the stream in the inherited
 * Stream; any failure while opening is rethrown as IOException.
 */
using System;
using System.IO;

namespace App.Items
{
	internal sealed class FileWriter2 : FileStreamBase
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
				Stream = FileOpener.Open(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
			}
			catch (Exception ex)
			{
				// The original exception stays as InnerException, so callers need to catch only
				// IOException.
				throw new IOException(ex.Message, ex);
			}
		}
	}
}
