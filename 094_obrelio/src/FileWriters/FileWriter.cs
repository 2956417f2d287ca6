/*
 * Opens a file for writing into the inherited stream; shorter constructors default to overwriting
 * with no sharing.
 */
using System;
using System.IO;
namespace FileWriters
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
				// Append adds to the file's end; Create truncates an existing file.
				stream = FileOpener.Open(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
			}
			catch (Exception ex)
			{
				// Every open failure becomes an IOException, keeping the cause inside.
				throw new IOException(ex.Message, ex);
			}
		}
	}
}
