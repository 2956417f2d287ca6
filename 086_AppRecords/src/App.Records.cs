/*
 * Opens a file for writing, truncating it or appending to it, and reports any failure to open it
 * as an IOException.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using Microsoft.Win32;

namespace App.Records
{
	internal sealed class FileStreamWriter : FileHandle
	{
		internal FileStreamWriter(string path)
			: this(path, false)
		{
		}

		internal FileStreamWriter(string path, bool append)
			: this(path, append, FileShare.None)
		{
		}

		internal FileStreamWriter(string path, bool append, FileShare share)
		{
			try
			{
				// Append writes after existing content; Create starts the file empty.
				Stream = PathHelper.OpenFile(path, (append ? FileMode.Append : FileMode.Create), FileAccess.Write, share);
			}
			catch (Exception ex)
			{
				// Any failure, whatever its type, reaches callers as an IOException that keeps the
				// original message and inner exception.
				throw new IOException(ex.Message, ex);
			}
		}
	}
}
