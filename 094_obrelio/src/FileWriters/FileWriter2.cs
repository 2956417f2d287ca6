/*
 * Opens a file for writing, either replacing it or appending to it, and assigns the stream to
 * Stream, reporting any failure as an IOException.
 */
using System;
using System.IO;

namespace FileWriters
{
	internal sealed class FileWriter2 : WriterBase2
	{
		internal FileWriter2(string path)
			: this(path, append: false)
		{
		}

		internal FileWriter2(string path, bool append)
			: this(path, append, FileShare.None)
		{
		}

		internal FileWriter2(string path, bool append, FileShare share)
		{
			try
			{
				// Create replaces an existing file's contents, while Append keeps them and writes
				// after them.
				Stream = FileOpener2.Open(path, (!append) ? FileMode.Create : FileMode.Append, FileAccess.Write, share);
			}
			catch (Exception ex)
			{
				// Every exception, including non-IO ones, is rewrapped as IOException, keeping the
				// original as its inner exception.
				throw new IOException(ex.Message, ex);
			}
		}
	}
}
