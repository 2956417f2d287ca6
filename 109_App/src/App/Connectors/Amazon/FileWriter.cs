/*
 * Opens a file for writing through chained constructors that default to overwriting with no
 * sharing, and rethrows any failure while opening as an IOException.
 */
namespace App.Connectors.Amazon
{
	using System;
	using System.IO;

	internal sealed class FileWriter : ju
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
				// When append is false, FileMode.Create is chosen, which truncates an existing
				// file.
				this.A = xg.V(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
			}
			catch (Exception ex)
			{
				// The original exception is kept as the inner exception.
				throw new IOException(ex.Message, ex);
			}
		}
	}
}
