/*
 * Opens the file at the given path for writing through FileOpener and stores the stream in the
 * inherited Stream property.
 */
namespace App.Errors
{
	using System;
	using System.IO;

	internal sealed class FileWriter : WriteStreamBase
	{
		#region Constructors
		internal FileWriter(string path) : this(path, false)
		{
		}

		internal FileWriter(string path, bool append) : this(path, append, FileShare.None)
		{
		}

		internal FileWriter(string path, bool append, FileShare share)
		{
			try
			{
				// Create the writer for data.
				this.Stream = FileOpener.Open(path, (append ? FileMode.Append : FileMode.Create), FileAccess.Write, share);
			}
			catch (Exception exception)
			{
				// Any failure while opening is rethrown as IOException with the same message,
				// keeping the original exception as the inner exception.
				throw new IOException(exception.Message, exception);
			}
		}
		#endregion
	}

}
