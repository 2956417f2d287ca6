/*
 * Opens a file write-only through FileStreamFactory, creating or appending, and wraps any failure
 * to open it in an IOException.
 */
using System;
using System.IO;

namespace ODataConnector
{
	internal sealed class FileWriter2 : FileStreamBase
	{
		internal FileWriter2(string path) : this(path, false)
		{
		}

		internal FileWriter2(string path, bool append) : this(path, append, FileShare.None)
		{
		}

		internal FileWriter2(string path, bool append, FileShare share)
		{
			try
			{
				this.Stream = FileStreamFactory.Open(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
			}
			catch (System.Exception x)
			{
				// Callers see only IOException, and the original exception stays available as
				// InnerException.
				throw new IOException(x.Message, x);
			}
		}
	}
}
