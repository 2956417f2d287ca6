/*
 * Opens a path for writing through FileOpener2.R, stores the result in the base P, and rewraps any
 * failure as an IOException.
 */
using System;
using System.IO;

namespace App.Records
{
	internal sealed class FileWriter2 : ContentStream
	{
		internal FileWriter2(string path)
			: this(path, false)
		{
		}

		internal FileWriter2(string path, bool append)
			: this(path, append, FileShare.None)
		{
		}

		internal FileWriter2(string path, bool append, FileShare share)
		{
			try
			{
				// Append adds to an existing file, while Create truncates one.
				base.P = FileOpener2.R(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
			}
			catch (Exception ex)
			{
				// The original exception is kept as the inner exception.
				throw new IOException(ex.Message, ex);
			}
		}
	}
}
