/*
 * Opens a file for writing through chained constructors that default to overwriting with no
 * sharing, and rethrows any failure while opening as an IOException.
 */
using System;
using System.IO;
namespace ixterex
{
	internal sealed class FileOutputWriter : Mov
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
				// Append keeps the existing content, while Create truncates the file or creates
				// it.
				this.B = MYJ.K(path, (append ? FileMode.Append : FileMode.Create), FileAccess.Write, share);
			}
			catch (Exception ex)
			{
				// The original exception stays reachable as InnerException.
				throw new IOException(ex.Message, ex);
			}
		}
	}
}
