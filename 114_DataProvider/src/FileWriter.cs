/*
 * Opens a path for write access, either appending or recreating, and rewraps any failure as an
 * IOException.
 */
namespace DataProvider
{
	using System;
	using System.IO;

	internal sealed class FileWriter : ColumnValue
	{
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
                // With append false, FileMode.Create replaces any existing file's contents.
                this.r = FileOpener.Y(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
            }
			catch (Exception exception1)
			{
				// Keeps the original message and inner exception.
				throw new IOException(exception1.Message, exception1);
			}
		}
	}
}
