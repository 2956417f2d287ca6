/*
 * Opens a file for writing, either appending or creating it, with no sharing unless a share mode
 * is given, and reports any failure as an IOException.
 */
using System;
using System.IO;

namespace SalesforceConnector
{
	internal sealed class FileWriter2 : IFileReader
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
				D = FileReader.U(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
			}
			catch (Exception exception)
			{
				// Every exception type is rewrapped here, with the original kept as the inner
				// exception, so callers catch only IOException.
				throw new IOException(exception.Message, exception);
			}
		}
	}
}
