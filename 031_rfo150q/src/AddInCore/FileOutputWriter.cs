/*
 * Opens a file for writing through FileHelper and assigns the stream to Stream; the shorter
 * constructors default to overwriting with no sharing.
 */
using System;
using System.IO;

namespace AddInCore
{
	internal sealed class FileOutputWriter : OutputWriterBase
	{
		internal FileOutputWriter(string path)
			: this(path, false)
		{
		}

		internal FileOutputWriter(string path, bool append)
			: this(path, append, FileShare.None)
		{
		}

		internal FileOutputWriter(string path, bool append, FileShare share)
		{
			try
			{
				// append true keeps existing content; false truncates or creates.
				Stream = FileHelper.Open(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
			}
			catch (Exception ex)
			{
				// Any failure becomes an IOException with the same message and the original as
				// inner exception.
				throw new IOException(ex.Message, ex);
			}
		}
	}
}
