using System;
using System.IO;

namespace Connectivity
{
	/// <summary>A write-only stream over a file.</summary>
	internal sealed class WritableFileStream : FileStreamBase
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="WritableFileStream"/> class with
		/// the specified path, creating or truncating the file.
		/// </summary>
		/// <param name="path">
		/// A relative or absolute path for the file.
		/// </param>
		internal WritableFileStream(string path) : this(path, false)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="WritableFileStream"/> class with
		/// the specified path and specifies if the file is opened for appending.
		/// </summary>
		/// <param name="path">
		/// A relative or absolute path for the file.
		/// </param>
		/// <param name="append">
		/// Specify if data is appended to the end of the file.
		/// </param>
		internal WritableFileStream(string path, bool append)
			: this(path, append, FileShare.None)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="WritableFileStream"/> class with
		/// the specified path, append mode and sharing mode.
		/// </summary>
		/// <remarks>
		/// The file is opened with <see cref="FileMode.Append"/> or <see cref="FileMode.Create"/>
		/// for writing.
		/// </remarks>
		/// <param name="path">
		/// A relative or absolute path for the file.
		/// </param>
		/// <param name="append">
		/// Specify if data is appended to the end of the file.
		/// </param>
		/// <param name="shareMode">
		/// A <see cref="FileShare"/> value for file sharing.
		/// </param>
		internal WritableFileStream(string path, bool append, FileShare shareMode)
		{
			try
			{
				// Append keeps existing data and writes at the end, while Create truncates an
				// existing file or makes a new one. Append allows write-only access, which this
				// class always requests.
				v = FileOpener2.r(
					path, 
					append ? FileMode.Append : FileMode.Create, 
					FileAccess.Write, 
					shareMode);
			}
			catch (Exception ex)
			{
				// Every failure, including an IOException, is rewrapped as a new IOException with
				// the original message and the original exception as the inner one, so callers
				// need to catch only IOException.
				throw new IOException(ex.Message, ex);
			}
		}
	}
}
