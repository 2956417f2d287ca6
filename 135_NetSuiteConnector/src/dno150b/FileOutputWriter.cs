/*
 * Opens a file for writing as the writer's output stream, either replacing its content or
 * appending to it.
 */
using System;
using System.IO;

namespace dno150b
{
	internal sealed class FileOutputWriter : OutputWriterBase
	{
		/// <summary>
		/// Defaults to overwriting the file, with no sharing for other openers.
		/// </summary>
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
				OutputStream = FileStreamFactory.Open(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
			}
			catch (Exception ex)
			{
				// Any failure while opening surfaces as an IOException, with the original
				// exception kept as its inner exception.
				throw new IOException(ex.Message, ex);
			}
		}
	}
}
