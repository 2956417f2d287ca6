using System;
using System.IO;

namespace App.Catalog
{
	/// <summary>
	/// Write Only File Stream
	/// </summary>
	internal sealed class FileWriterStream : WriterBase
	{
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="file">File object</param>
		internal FileWriterStream(FileOpener file)
			:
				this(file.H())
		{
		}
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="path">File path</param>
		internal FileWriterStream(string path)
			:
				this(path, false)
		{
		}
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="path">File path</param>
		/// <param name="append">Append data to the end of the file</param>
		internal FileWriterStream(string path, bool append)
			:
				this(path, append, FileShare.None)
		{
		}
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="path">File path</param>
		/// <param name="append">Append data to the end of the file</param>
		/// <param name="share">File share options</param>
		internal FileWriterStream(string path, bool append, FileShare share)
		{
			try
			{
				// Create empties an existing file or makes a new one, while Append keeps the
				// contents and writes at the end; FileMode.Append accepts only write access.
				W = FileOpener.n(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
			}
			catch (Exception e)
			{
				// Every failure, argument or permission errors included, surfaces as IOException
				// with the original message and inner exception.
				throw new IOException(e.Message, e);
			}
		}
	}
}
