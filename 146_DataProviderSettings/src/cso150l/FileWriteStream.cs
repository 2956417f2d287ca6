/*
 * Opens a file for writing, creating or appending, through chained constructors that default to no
 * append and no sharing; any failure surfaces as IOException.
 */
using System;
using System.IO;
namespace cso150l
{
	internal sealed class FileWriteStream : rqf
	{
		internal FileWriteStream(string path)
			: this(path, false)
		{
		}
		internal FileWriteStream(string path, bool append)
			: this(path, append, FileShare.None)
		{
		}
		internal FileWriteStream(string path, bool append, FileShare share)
		{
			try
			{
				v = rfj.L(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
			}
			catch (Exception ex)
			{
				// The original exception stays available as InnerException.
				throw new IOException(ex.Message, ex);
			}
		}
	}
}
