using System;
using System.IO;

namespace AccessDataProvider
{
	/// <summary>
	/// Class for writing bytes to a file.
	/// </summary>
	internal sealed class FileSinkWriter : StreamWriterBase
	{
		/// <summary>
		/// Creates a new instance of <see cref="FileSinkWriter"/> for a specified file.
		/// </summary>
		/// <param name="file">The file to open for writing.</param>
		internal FileSinkWriter(FileTarget file)
			: this(file.GetPath(), false)
		{
		}

		/// <summary>
		/// Overwrites any existing file and allows no sharing.
		/// </summary>
		internal FileSinkWriter(string path)
			: this(path, false)
		{
		}

		/// <param name="path">The path of the file to open for writing.</param>
		/// <param name="append">True to append to the file or create it if it does not exist; false to create a new file or overwrite an existing one.</param>
		internal FileSinkWriter(string path, bool append)
			: this(path, append, FileShare.None)
		{
		}

		/// <param name="path">The path of the file to open for writing.</param>
		/// <param name="append">True to append to the file or create it if it does not exist; false to create a new file or overwrite an existing one.</param>
		/// <param name="share">The <see cref="FileShare"/> value.</param>
		internal FileSinkWriter(string path, bool append, FileShare share)
		{
			try
			{
				// FileMode.Append is only valid with FileAccess.Write. Create truncates an
				// existing file.
				stream = FileTarget.Open(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
			}
			catch (Exception ex)
			{
				// Every opening failure, including argument or permission errors, surfaces as
				// IOException, with the original exception kept as the inner exception.
				throw new IOException(ex.Message, ex);
			}
		}
	}
}
