/*
 * Opens a path for write access, defaulting to no appending and FileShare.None, and reports any
 * failure to open it as an IOException.
 */
using System;
using System.IO;

namespace Records
{
	internal sealed class FileWriter2 : StreamWrapper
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
				L = FileOpener.G(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
			}
			catch (Exception ex)
			{
				// Every exception is rewrapped with its message and inner exception kept, so
				// callers need to catch only IOException.
				throw new IOException(ex.Message, ex);
			}
		}
	}
}
