/*
 * Opens a file as the writer's base stream, with every constructor leading to the path-and-share
 * overload, which truncates or creates the file unless append is set.
 */
using System;
using System.IO;

namespace App.Failures
{
	internal sealed class FileStreamWriter : WriterBase2
	{
		internal FileStreamWriter(FileSource file)
			: this(file.GetPath(), append: false)
		{
		}

		internal FileStreamWriter(FileSource file, bool append)
			: this(file.GetFullPath(), append)
		{
		}

		internal FileStreamWriter(string path)
			: this(path, append: false)
		{
		}

		/// <summary>
		/// FileShare.None denies other opens of the file while this stream holds it.
		/// </summary>
		internal FileStreamWriter(string filename, bool append)
			: this(filename, append, FileShare.None)
		{
		}

		internal FileStreamWriter(string path, bool append, FileShare share)
		{
			try
			{
				BaseStream = FileSource.OpenFile(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
			}
			catch (Exception ex)
			{
				// Any open failure surfaces as an IOException, with the original exception kept as
				// its inner exception.
				throw new IOException(ex.Message, ex);
			}
		}
	}
}
