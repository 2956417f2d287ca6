/*
 * Opens a file for writing, stores its stream on the base writer, and rewraps any opening failure
 * as an IOException that keeps the original as its inner exception.
 */
using System;
using System.IO;

namespace App.Records
{
	internal sealed class FileWriter2 : BaseStreamWriter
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
				// Append adds to an existing file; otherwise Create truncates it.
				this.Stream = FileOpener2.Open(path, (append ? FileMode.Append : FileMode.Create), FileAccess.Write, share);
			}
			catch (Exception exception)
			{
				throw new IOException(exception.Message, exception);
			}
		}
	}
}
