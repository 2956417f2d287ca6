using System;
using System.IO;

namespace calrebex
{
	/// <summary>
	/// Class for writing a file.
	/// </summary>
	internal sealed class FileOutputWriter : Cgl
	{
		/// <summary>
		/// Creates a new text file in the specified path.
		/// </summary>
		/// <param name="path">The file path to write to.</param>
		internal FileOutputWriter(string path) : this(path, false)
		{

		}

		/// <summary>
		/// Opens a text file in the specified path.
		/// </summary>
		/// <param name="path">The file path to write to.</param>
		/// <param name="append">True if output should be appended to the file, false if the file should be created or overwritten.</param>
		internal FileOutputWriter(string path, bool append) : this(path, append, FileShare.None)
		{

		}

		/// <summary>
		/// Opens a text file in the specified path.
		/// </summary>
		/// <param name="path">The file path to write to.</param>
		/// <param name="append">True if output should be appended to the file, false if the file should be created or overwritten.</param>
		/// <param name="share">An enumeration value that specifies how the file and/or device should get shared.
		/// <see cref="System.IO.FileShare" /> for a list of possible values.</param>
		internal FileOutputWriter(string path, bool append, FileShare share)
		{
			try
			{
				// Append creates the file if missing and only works with write-only access; Create
				// truncates an existing file.
				this.w = CRM.o(path, (append ? FileMode.Append : FileMode.Create), System.IO.FileAccess.Write, share);
			}
			catch (Exception ex)
			{
				// Every failure, including a bad path or share value, surfaces as an IOException
				// with the same message; the original stays as the inner exception.
				throw new IOException(ex.Message, ex);
			}
		}
	}
}
